using UnityEngine;

[RequireComponent(typeof(RectTransform))] 
public class PreserveOverride : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Makes the height equal the width every frame, which overrides any layout-driven height.
        var rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.x);
    }
}
