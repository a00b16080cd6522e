/*
 * Gives each hype effect a fixed number from 0 to 4, so reordering members cannot change their
 * stored values.
 */
namespace Engine {
	public enum HypeType {
		RespinSingle = 0,
		RespinAll = 1,
		SuperSpin = 2,
		SlowTease = 3,
		SuperAnticipation = 4,
	};
}
