/*
 * Advances the player's ongoing quests when game events happen: recipes invented, postcards
 * handled, quiz questions and sets, and store purchases. Each handler increments progress on every
 * quest of the matching QuestType and condition. It saves the player only if at least one quest
 * changed. Every handler gets its quests from GetQuestsOfType, which filters the player's
 * ongoingQuests on each call. Further helpers check for an ongoing quest id, map a type name to
 * QuestType, and test the player's fame level against a quest's inclusive range.
 */
using System.Collections.Generic;
namespace ChefWars {
    public class QuestManager : UnityEngine.MonoBehaviour {
        /// <summary>
        /// Each recipe adds one to every INVENT_GENERAL quest, and adds one to type or geography
        /// quests only on a match. For example, three recipes, two of type "dessert", give a
        /// general quest +3 and a "dessert" INVENT_TYPE quest +2.
        /// </summary>
        public void HandleInventQuest(Recipe[] inventedRecipes) {
            Player player = Game.GetComponent<Player>();
            bool needToSave = false;
            foreach (Recipe recipe in inventedRecipes) {
                // The lookup is repeated for every recipe. Only progress values change between
                // iterations, so each lookup returns the same quests.
                OngoingQuest[] invGenQuestsOngoing = GetQuestsOfType(QuestType.INVENT_GENERAL);
                foreach (OngoingQuest ongoingQuest in invGenQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    ongoingQuest.progress++;
                    needToSave = true;
                }

                OngoingQuest[] invTypeQuestsOngoing = GetQuestsOfType(QuestType.INVENT_TYPE);
                foreach (OngoingQuest ongoingQuest in invTypeQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    // Only quests whose questConditional equals the recipe's type advance.
                    if (ongoingQuest.questConditional == recipe.type) {
                        ongoingQuest.progress++;
                        needToSave = true;
                    }
                }

                OngoingQuest[] invGeoQuestsOngoing = GetQuestsOfType(QuestType.INVENT_GEO);
                foreach (OngoingQuest ongoingQuest in invGeoQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    // Geography quests match on the recipe's geography instead.
                    if (ongoingQuest.questConditional == recipe.geography) {
                        ongoingQuest.progress++;
                        needToSave = true;
                    }
                }
            }

            // Saving only on a change avoids a save when no ongoing quest matched any recipe.
            if (needToSave) {
                Player.Save(player);
            }
        }

        /// <summary>
        /// Follows the same pattern per postcard. TRAVEL_GENERAL quests always advance by one.
        /// TRAVEL_CHEF quests match the sender, and TRAVEL_LOCATION quests match the postcard id.
        /// </summary>
        public void HandleTravelQuest(PlayerPostcard[] postcards) {
            bool needToSave = false;
            foreach (PlayerPostcard postcard in postcards) {
                OngoingQuest[] travelGenQuestsOngoing = GetQuestsOfType(QuestType.TRAVEL_GENERAL);
                foreach (OngoingQuest ongoingQuest in travelGenQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    ongoingQuest.progress++;
                    needToSave = true;
                }

                OngoingQuest[] travelChefQuestsOngoing = GetQuestsOfType(QuestType.TRAVEL_CHEF);
                foreach (OngoingQuest ongoingQuest in travelChefQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    if (ongoingQuest.questConditional == postcard.sender) {
                        ongoingQuest.progress++;
                        needToSave = true;
                    }
                }

                OngoingQuest[] travelLocaQuestsOngoing = GetQuestsOfType(QuestType.TRAVEL_LOCATION);
                foreach (OngoingQuest ongoingQuest in travelLocaQuestsOngoing) {
                    if (ongoingQuest == null) {
                        continue;
                    }

                    // Location quests compare their condition with the postcard's id, not with a
                    // separate location field.
                    if (ongoingQuest.questConditional == postcard.id) {
                        ongoingQuest.progress++;
                        needToSave = true;
                    }
                }
            }

            if (needToSave) {
                Player player = Game.GetComponent<Player>();
                Player.Save(player);
            }
        }

        /// <summary>
        /// Each call advances every ongoing QUIZ_QUESTION quest by exactly one.
        /// </summary>
        public void HandleQuizQuestionQuest(QuizQuestion quizQuestion) {
            bool needToSave = false;
            OngoingQuest[] quizQuestionQuest = GetQuestsOfType(QuestType.QUIZ_QUESTION);
            foreach (OngoingQuest ongoingQuest in quizQuestionQuest) {
                ongoingQuest.progress++;
                needToSave = true;
            }

            if (needToSave) {
                Player player = Game.GetComponent<Player>();
                Player.Save(player);
            }
        }

        /// <summary>
        /// Each call advances every ongoing QUIZ_QUIZ quest by exactly one.
        /// </summary>
        public void HandleQuizSetQuest(QuizSet quizSet) {
            bool needToSave = false;
            OngoingQuest[] quizQuizQuest = GetQuestsOfType(QuestType.QUIZ_QUIZ);
            foreach (OngoingQuest ongoingQuest in quizQuizQuest) {
                ongoingQuest.progress++;
                needToSave = true;
            }

            if (needToSave) {
                Player player = Game.GetComponent<Player>();
                Player.Save(player);
            }
        }

        /// <summary>
        /// Only the exact category strings "furniture" and "skins" advance quests. Any other
        /// category changes nothing and triggers no save.
        /// </summary>
        public void HandleStoreQuest(StoreItem storeItem) {
            bool needToSave = false;
            if (storeItem.category == "furniture") {
                OngoingQuest[] storeFurnitureQuests = GetQuestsOfType(QuestType.STORE_FURNITURE);
                foreach (OngoingQuest ongoingQuest in storeFurnitureQuests) {
                    ongoingQuest.progress++;
                    needToSave = true;
                }
            }

            if (storeItem.category == "skins") {
                OngoingQuest[] storeSkinQuests = GetQuestsOfType(QuestType.STORE_SKIN);
                foreach (OngoingQuest ongoingQuest in storeSkinQuests) {
                    ongoingQuest.progress++;
                    needToSave = true;
                }
            }

            if (needToSave) {
                Player player = Game.GetComponent<Player>();
                Player.Save(player);
            }
        }

        /// <summary>
        /// Returns a new array that skips null entries. The elements are the player's own quest
        /// objects, so the handlers' progress increments change the player's data directly.
        /// </summary>
        private OngoingQuest[] GetQuestsOfType(QuestType questType) {
            Player player = Game.GetComponent<Player>();

            var questsOfType = new List<OngoingQuest>();
            foreach (OngoingQuest ongoingQuest in player.ongoingQuests) {
                if (ongoingQuest != null && ongoingQuest.questType == questType) {
                    questsOfType.Add(ongoingQuest);
                }
            }

            return questsOfType.ToArray();
        }

        /// <summary>
        /// Scans the player's ongoing quests in order and stops at the first one whose id equals
        /// questId.
        /// </summary>
        public bool IsAlreadyOngoing(string questId) {
            Player player = Game.GetComponent<Player>();
            foreach (OngoingQuest ongoingQuest in player.ongoingQuests) {
                if (ongoingQuest.id == questId) {
                    return true;
                }
            }

            return false;
        }

        public static QuestType ConvertQuestTypeString(string questType) {
            // The name is upper-cased before the lookup, so "invent_general" is looked up as
            // "INVENT_GENERAL".
            return Wellador.MiscUtils.GetEnumByString<QuestType>(questType.ToUpper());
        }

        public bool IsWithinFameReq(OngoingQuest ongoingQuest) {
            Player player = Game.GetComponent<Player>();
            // Both bounds are inclusive. For example, with a minimum of 2 and a maximum of 5,
            // level 5 passes and level 6 fails.
            return player.currentFameLevel >= ongoingQuest.fameReqMin && player.currentFameLevel <= ongoingQuest.fameReqMax;
        }

        /// <summary>
        /// Applies the same inclusive fame check to a Quest definition instead of an ongoing quest.
        /// </summary>
        public bool IsWithinFameReq(Quest quest) {
            Player player = Game.GetComponent<Player>();
            return player.currentFameLevel >= quest.fameReqMin && player.currentFameLevel <= quest.fameReqMax;
        }
    }
}
