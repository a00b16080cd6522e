
/*
 * Declares callbacks for a new level number and for a resource changing from an old value to a new
 * one.
 */
namespace Engine
{
	public delegate void LevelChangedDelegate(int newLevel);
	public delegate void ResourceChangedDelegate(double oldValue, double newValue);
}
