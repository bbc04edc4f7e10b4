using TMPro;

using UnityEngine;

using Wellador;


namespace ChefWars {

  /// <summary>
  /// One quiz set in the quiz list.
  /// </summary>
  public class QuizSetContainer : MonoBehaviour {

    public TMP_Text quizNameLabel;
    public TMP_Text categoryLabel;

    // Shows the gem price while the set is not bought.
    public TMP_Text gemPriceLabel;

    // Shown when the set is finished.
    public GameObject finishedMark;


    public void Setup(QuizSet quizSet, Player player, AssetBundleManager assetManager, bool isFinished) {

      quizNameLabel.text = quizSet.quizName;
      categoryLabel.text = quizSet.category;

      gemPriceLabel.text = quizSet.gemUnlock.ToString();
      gemPriceLabel.gameObject.SetActive(quizSet.gemUnlock > 0 && player.purchasedQuizSets.Contains(quizSet.id) is false);

      finishedMark.SetActive(isFinished);
    }
  }

}
