// Plain stand-in for HOTween's tween plugins: a plugin carries the end value of a prop.
namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		protected ABSTweenPlugin(object endValue, bool isRelative)
		{
			EndValue = endValue;
			IsRelative = isRelative;
		}

		internal object EndValue { get; private set; }

		internal bool IsRelative { get; private set; }
	}

	public class PlugDouble : ABSTweenPlugin
	{
		public PlugDouble(double endValue) : base(endValue, false)
		{
		}
	}
}
