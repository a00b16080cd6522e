/*
 * Gives each view type an explicit number, 0 through 3, with Legacy as the default.
 */
namespace Engine
{
	public enum ViewType {
		Legacy				= 0,
		Multi               = 1,
		Simple				= 2,
		HTML5               = 3,
	};
}
