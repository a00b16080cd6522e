/*
 * Declares numbered modes for hi/lo next filtering, spin result direction, step types and wild
 * multiplier handling; explicit values pin each number.
 */
using System;

namespace Engine {
	public enum HiLoNextFilter {
		Random = 0,
		LogicalOrRandom = 1,
		LogicalOnlyCentered = 2,
		Fail = 3,
	}
	public enum SpinResultMode {
		Neutral = 0,
		Down = 1,
		Up = 2,
	}
	public enum StepType {
		Standard = 0,
		WithinDeath = 1,
		Death = 2,
	}
	public enum WildMultiplierType {
		Multiply = 0,
		Add = 1,
		Largest = 2,
	}
}
