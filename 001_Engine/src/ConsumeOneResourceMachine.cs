/*
 * Bonus machine whose spin only spends one unit of its bet resource.
 */
namespace Engine
{
    public class ConsumeOneResourceMachine : BonusMachine
    {
        private ConsumeOneConfig config;

        public ConsumeOneResourceMachine(ConsumeOneConfig pickConfig) : base(pickConfig)
        {
            config = pickConfig;            
        }

        public ConsumeOneConfig Config
        {
            get
            {
                return config;
            }
        }

        public override bool CanSpin(double bet, User user)
        {
            return user.GetResource(Config.BetResource).Count > 0;
        }

        public override Spin Spin(double bet, User user, SpinOptions options)
        {
            // Returns a new, empty Spin, whereas the base class returns null.
            user.GetResource(Config.BetResource).Count--;
            return new Spin();
        }
    }

}
