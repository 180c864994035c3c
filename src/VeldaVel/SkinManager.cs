/*
 * Tracks chef skins in the Player component: purchased skins as chef and skin pairs, and one
 * equipped skin id per chef. The skin "default" always counts as owned and is used when none is
 * equipped. Equipping an unowned skin or buying an owned one does nothing, and nothing here saves
 * the player. The equipped skin determines the names built for skeleton data and pose assets.
 */
using UnityEngine;

namespace VeldaVel
{
	public class SkinManager : MonoBehaviour {

		public static string GetEquippedSkinForChef(string chefId) {
			Player player = Game.GetComponent<Player>();
			if(player.equippedChefSkins.ContainsKey(chefId)){
				return player.equippedChefSkins[chefId];
			}
			return "default";
		}

		public static void EquipSkinForChef(string chefId, string skinId) {
			if(!IsSkinPurchased(chefId, skinId)) {
				return;
			}

			Player player = Game.GetComponent<Player>();
			if(player.equippedChefSkins.ContainsKey(chefId)){
				player.equippedChefSkins[chefId] = skinId;
				return;
			}
			player.equippedChefSkins.Add(chefId, skinId);
		}

		public static void PurchaseSkin(string chefId, string skinId) {
			if(IsSkinPurchased(chefId, skinId)) {
				return;
			}

			Player player = Game.GetComponent<Player>();
			player.purchasedChefSkins.Add(new PurchasedSkin(chefId, skinId));
		}

		public static bool IsSkinPurchased(string chefId, string skinId) {
			if(skinId == "default") {
				return true;
			}

			Player player = Game.GetComponent<Player>();
			foreach(PurchasedSkin purchasedSkin in player.purchasedChefSkins){
				if(purchasedSkin.chefId == chefId &&  purchasedSkin.skinId == skinId){								// we have the purchased skin of this chef in our list
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// For example, chef baker with skin winter gives baker_winter_SkeletonData, and with the
		/// default skin gives baker_SkeletonData.
		/// </summary>
		public static string GetSkeletonDataIdForChef(string chefId) {
			string skinId = GetEquippedSkinForChef(chefId);
			if(skinId == "default") {
				return chefId + "_SkeletonData";
			}
			return chefId + "_" + skinId + "_SkeletonData";
		}

		/// <summary>
		/// The skin suffix comes last: chef baker, pose happy and skin winter give
		/// chef_baker_happy_winter, and the default skin gives chef_baker_happy.
		/// </summary>
		public static string GetPoseIdForChef(string chefId, string pose="neutral") {
			string skinId = GetEquippedSkinForChef(chefId);
			if(skinId == "default") {
				skinId = string.Empty;
			} else {
				skinId = "_" + skinId;
			}
			return "chef_" + chefId + "_" + pose + skinId;
		}
	}
}
