using System;


namespace ChefWars {

  /// <summary>
  /// A live event or announcement; dates and times are joined and parsed as local time.
  /// </summary>
  [Serializable]
  public class LiveOps {

    public string id;
    public string title;
    public string description;
    public string type;
    public string quizId;
    public string storeCategory;
    public string externalLink;
    public string startDate;
    public string startTime;
    public string endDate;
    public string endTime;
  }

}
