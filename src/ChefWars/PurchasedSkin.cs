using System;


namespace ChefWars {

  /// <summary>
  /// A skin of a chef, kept in the save.
  /// </summary>
  [Serializable]
  public class PurchasedSkin {

    public string chefId;
    public string skinId;


    public PurchasedSkin(string chefId, string skinId) {
      this.chefId = chefId;
      this.skinId = skinId;
    }
  }

}
