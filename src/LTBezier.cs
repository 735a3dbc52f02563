/*
 * Samples a cubic Bezier curve by arc length, so equal steps of the input move about equally far
 * along the curve. The constructor builds a table of cumulative chord lengths. map turns a length
 * fraction into a curve parameter, and point evaluates the curve there.
 */
using UnityEngine;

public class LTBezier {

	private Vector3 a;
	private Vector3 aa;
	private Vector3 bb;
	private Vector3 cc;
	public float length;
	private float len;
	private float[] arcLengths;

	public LTBezier( Vector3 a, Vector3 b, Vector3 c, Vector3 d, float precision ){

		this.a = a;
		// These power-form coefficients let bezierPoint compute aa·t³ + bb·t² + cc·t + a, which is
		// the cubic Bezier through a, b, c, d.
		aa = a * -1f + 3*(b-c) + d;
		bb = 3*(a+c) - 6*b;
		cc = 3*(b-a);

		// A precision of 0.1 gives len of about 10, so the table holds 11 entries, from t = 0 to t
		// = 1.
		len = 1.0f/precision;
		arcLengths = new float[ (int)len + 1 ];
		arcLengths[ 0 ] = 0;

		Vector3 ov = a;
		Vector3 v;
		float clen = 0.0f;
		for( int i = 1; i <= len; i++ ) {
			v = bezierPoint(i * precision);
			clen += (ov - v).magnitude;
			arcLengths[i] = clen;
			ov = v;
		}
		length = clen;
	}

	private float map(float u) {
		float targetLength = u * arcLengths[(int) len];
		int low = 0;
		int high = (int)len;
		int index = 0;
		// The binary search finds the first sampled length that is at least the target. The lines
		// after it step back one entry when that length overshoots.
		while (low < high) {
			index = low + (((int)System.Math.Floor((float)(high - low) / (float)2)) | 0);
			if (arcLengths[index] < targetLength) {
				low = index + 1;
			} else {
				high = index;
			}
		}
		if (arcLengths[index] > targetLength) {
			index--;
		}
        if (index < 0)
            index = 0;
        // Interpolates linearly inside the matched segment. With len 10, if the target lies 40% of
        // the way through segment 3, the result is 3.4 / 10 = 0.34.
        return (index + (targetLength - arcLengths[index]) / (arcLengths[index + 1] - arcLengths[index])) / len;
	}

	private Vector3 bezierPoint(float t) {
		return ((aa * t + bb) * t + cc) * t + a;
	}
	
	public Vector3 point(float t){
		return bezierPoint(map(t));
	}
}
