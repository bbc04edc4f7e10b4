/*
 * Collects live-ops records of one type from the game's record store and decides whether a record
 * is active at the current local time. The decision is made from its date and time strings.
 * GetByType logs an error and returns an empty array when the records cannot be fetched. It never
 * returns null.
 */
using System;
using System.Collections.Generic;
namespace ChefWars {
    public class LiveOpsManager {
        public static LiveOps[] GetByType(string type) {
            List<LiveOps> liveOps = new List<LiveOps>();
            SafetyNet.Option<List<LiveOps>> records = Game.instance.liveOpsRecords.GetAllRecords();
            // The first delegate receives the record list. The second takes no argument and
            // handles the case where no list is available.
            records.Match(delegate(List<LiveOps> allRecords) {
                foreach (LiveOps record in allRecords) {
                    // Records are kept only when their type string equals the requested one
                    // exactly.
                    if (record.type == type) {
                        liveOps.Add(record);
                    }
                }
            },
            delegate() {
                Wellador.Debug.LogError("Cannot get the live ops records.");
            });
            return liveOps.ToArray();
        }

        /// <summary>
        /// The start is inclusive and the end exclusive.
        /// </summary>
        public static bool IsNowActive(LiveOps liveOp) {
            DateTime startDate;
            // A missing start date means "starts now".
            if (liveOp.startDate != null && liveOp.startDate != string.Empty) {
                // Date and time are joined with a space and parsed with DateTime.Parse under the
                // current culture. A malformed string throws FormatException.
                startDate = DateTime.Parse(liveOp.startDate + " " + liveOp.startTime);
            } else {
                startDate = DateTime.Now;
            }

            DateTime endDate;
            if (liveOp.endDate != null && liveOp.endDate != string.Empty) {
                endDate = DateTime.Parse(liveOp.endDate + " " + liveOp.endTime);
            } else {
                // A missing end date leaves the record active indefinitely once it has started.
                endDate = DateTime.MaxValue;
            }

            DateTime now = DateTime.Now;
            // For example, with a start of 10:00 and an end of 12:00, a time of 11:59 gives
            // startCompare 1 and endCompare -1, so the record is active. At 12:00, endCompare is 0
            // and the record is not active.
            int startCompare = DateTime.Compare(now, startDate);
            int endCompare = DateTime.Compare(now, endDate);
            if (startCompare >= 0 && endCompare < 0) {
                return true;
            }

            return false;
        }
    }
}
