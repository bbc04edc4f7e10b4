/*
 * Keeps per-chef skin state in the Player component. Purchased skins are stored as chef and skin
 * pairs, and the equipped skin per chef is held in a dictionary. "default" counts as always owned
 * and is reported when nothing is equipped. The skeleton-data and pose asset ids are also built
 * from the equipped skin. None of these methods saves the player.
 */
namespace ChefWars {
    public class SkinManager : UnityEngine.MonoBehaviour {
        public static string GetEquippedSkinForChef(string chefId) {
            Player player = Game.GetComponent<Player>();
            if (player.equippedChefSkins.ContainsKey(chefId)) {
                return player.equippedChefSkins[chefId];
            } else {
                return "default";
            }
        }

        /// <summary>
        /// A skin that has not been purchased is ignored without any message. "default" always
        /// passes the check.
        /// </summary>
        public static void EquipSkinForChef(string chefId, string skinId) {
            if (!IsSkinPurchased(chefId, skinId)) {
                return;
            }

            Player player = Game.GetComponent<Player>();
            if (player.equippedChefSkins.ContainsKey(chefId)) {
                player.equippedChefSkins[chefId] = skinId;
            } else {
                player.equippedChefSkins.Add(chefId, skinId);
            }
        }

        /// <summary>
        /// Adds the pair only if it is not already owned, so no duplicate entries are created.
        /// </summary>
        public static void PurchaseSkin(string chefId, string skinId) {
            if (IsSkinPurchased(chefId, skinId)) {
                return;
            }

            Player player = Game.GetComponent<Player>();
            player.purchasedChefSkins.Add(new PurchasedSkin(chefId, skinId));
        }

        public static bool IsSkinPurchased(string chefId, string skinId) {
            // "default" is owned by every chef without any stored purchase.
            if (skinId == "default") {
                return true;
            }

            Player player = Game.GetComponent<Player>();
            foreach (PurchasedSkin purchasedSkin in player.purchasedChefSkins) {
                if (purchasedSkin.chefId == chefId && purchasedSkin.skinId == skinId) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For example, chef "baker" with skin "winter" gives "baker_winter_SkeletonData". With the
        /// default skin, it gives "baker_SkeletonData".
        /// </summary>
        public static string GetSkeletonDataIdForChef(string chefId) {
            string equippedSkin = GetEquippedSkinForChef(chefId);
            if (equippedSkin == "default") {
                return chefId + "_SkeletonData";
            }

            return chefId + "_" + equippedSkin + "_SkeletonData";
        }

        /// <summary>
        /// For example, chef "baker" with skin "winter" gives "chef_baker_neutral_winter". With the
        /// default skin, it gives "chef_baker_neutral".
        /// </summary>
        public static string GetPoseIdForChef(string chefId, string pose = "neutral") {
            string equippedSkin = GetEquippedSkinForChef(chefId);
            if (equippedSkin == "default") {
                equippedSkin = string.Empty;
            } else {
                equippedSkin = "_" + equippedSkin;
            }

            return "chef_" + chefId + "_" + pose + equippedSkin;
        }
    }
}
