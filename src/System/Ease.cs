/*
 * Easing curves map progress t in [0, 1] to eased progress, taking 0 to 0 and 1 to 1; FromType
 * turns an EaseType into one of them, giving the identity for Linear or any other value.
 */
using UnityEngine;

/// <summary> Maps progress in [0, 1] to eased progress. </summary>
public delegate float Easer(float t);

public enum EaseType {
	Linear,
	QuadIn,
	CubeOut,
	ExpoIn
}

public static class Ease {

	public static float QuadIn(float t) {
		return t * t;
	}

	public static float QuadOut(float t) {
		return t * (2.0f - t);
	}

	public static float CubeOut(float t) {
		float inverse = 1.0f - t;
		return 1.0f - inverse * inverse * inverse;
	}

	public static Easer FromType(EaseType type) {
		switch (type) {
		case EaseType.QuadIn:
			return QuadIn;
		case EaseType.CubeOut:
			return CubeOut;
		case EaseType.ExpoIn:
			// Computes 2^(10(t − 1)), so t = 0.5 gives 2^−5 ≈ 0.031; t ≤ 0 is set to 0 because the
			// formula would give 2^−10 at 0.
			return t => t <= 0.0f ? 0.0f : Mathf.Pow(2.0f, 10.0f * (t - 1.0f));
		default:
			return t => t;
		}
	}
}
