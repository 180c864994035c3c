/*
 * An empty component; its Start and Update do nothing.
 */
using UnityEngine;

namespace VeldaVel
{
    public class TestScript : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
