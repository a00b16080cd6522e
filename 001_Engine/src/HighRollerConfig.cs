/*
 * Configuration for one high-roller entry. GetUnlockKey appends "Unlocked" to Id, so Id "x1"
 * yields "x1Unlocked".
 */
namespace Engine {
    public class HighRollerConfig {
        public HighRollerConfig() {
        }

        public string Id { get; set; }
        public string FileName { get; set; }
        public long CreditAmount { get; set; }

        public string GetUnlockKey() {
            return Id + "Unlocked";
        }
    }
}
