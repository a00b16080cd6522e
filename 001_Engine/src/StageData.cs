/*
 * Records whether one numbered stage is completed and when. DeepCopy returns an independent
 * instance, since all the fields are value types.
 */
using System;

namespace Engine {
    public class StageData {
        public int ID;
        public bool Completed;
        public DateTime CompletedTime;

        public StageData() {
        }

        public StageData DeepCopy() {
            return new StageData() {
                ID = ID,
                Completed = Completed,
                CompletedTime = CompletedTime
            };
        }
    }
}
