/*
 * A postcard as the player receives it. It copies the display fields and fame from a Postcard
 * template, adds the sender and send time, flags it as an aspiration when the sender is the
 * template's own chef, and stores a pose id chosen at random for that sender through SkinManager.
 */
using System;

namespace VeldaVel
{
    [Serializable]
    public class PlayerPostcard
    {
        public string id;
        public string sender;
        public string postcardImage;
        public string region;
        public string country;
        public string name;
        public int fame;
        public bool isOpened;
        public bool isAspiration;
        public DateTime dateSent;
        public string poseId;

        public PlayerPostcard(Postcard postcard, string sender, DateTime dateSent)
		{
            this.dateSent = dateSent;
            this.sender = sender;
            
            this.id = postcard.id;
            this.postcardImage = postcard.postcardImage;
            this.region = postcard.region;
            this.country = postcard.country;
            this.name = postcard.name;
            this.fame = postcard.fame;
            this.isAspiration = false;
            // Only a sender equal to the template's chef sets the flag; every other sender leaves
            // it false.
            if (postcard.chef == sender)
            {
                this.isAspiration = true;
            }

            this.poseId = SkinManager.GetPoseIdForChef(sender, GetRandomPose().ToLower());
        }

        public string GetRandomPose()
        {
            ChefPose[] poseValues = Wellador.MiscUtils.ConvertEnumToArray<ChefPose>();
            // Random.value lies between 0 and 1 inclusive and is scaled to Length - 1 and rounded.
            // With 4 poses the index runs from 0 to 3, and the two end indices are about half as
            // likely as the middle ones.
            int randomIndex = (int)Math.Round(UnityEngine.Random.value * (poseValues.Length - 1));
            ChefPose randomValue = poseValues[randomIndex];

            return randomValue.ToString();
        }
    }
}
