/*
 * Serializable pairing of a chef id with a skin id bought for that chef.
 */
using System;

namespace VeldaVel
{
    [Serializable]
    public class PurchasedSkin
    {
        public string chefId;
        public string skinId;

        public PurchasedSkin(string chefId, string skinId)
        {
            this.chefId = chefId;
            this.skinId = skinId;
        }
    }
}
