/*
 * Packs a rotation into a byte index plus three shorts by dropping its largest component, and
 * rebuilds it from those four values. The writer and the reader must agree on maxIndex: 0 to 3
 * names the dropped component, and 4 to 7 marks a rotation whose largest component is about ±1.
 */
using UnityEngine;

public static class DataCompression
{
	/// <summary>
	/// Sent components are scaled by this and truncated. For a unit quaternion each non-largest
	/// component is at most about 0.707, so stored values stay near 21213 or below, inside short
	/// range.
	/// </summary>
	const float FLOAT_PRECISION_MULT = 30000f;

	public static CompressedRotation WriteCompressedRotation( Quaternion rotation )
	{
		CompressedRotation compressedRotation = new CompressedRotation();

		// Find the index of the element with the max absolute value.
		compressedRotation.maxIndex = 0;
		float maxAbsElValue = float.MinValue;
		float signum = 1;

		for( int i = 0; i < 4; i++ )
		{
			float element = rotation[i];
			float absElement = Mathf.Abs( rotation[i] );
			if( absElement > maxAbsElValue )
			{
				// Multiplying the three sent values by the largest component's sign turns q into
				// -q, which is the same rotation. The reader can then rebuild the dropped
				// component as a positive square root.
				signum = Mathf.Sign( (float)element );
				compressedRotation.maxIndex = (byte)i;
				maxAbsElValue = absElement;
			}
		}

		// The max element is 1 or -1 and all the other elements must be 0.
		if( Mathf.Approximately( maxAbsElValue, 1f ) )
		{
			// The sign is not kept because +1 and -1 give the same rotation; for example, identity
			// (0,0,0,1) is stored as 7.
			compressedRotation.maxIndex += 4;
			return compressedRotation;
		}

		compressedRotation.a = 0;
		compressedRotation.b = 0;
		compressedRotation.c = 0;

		if( compressedRotation.maxIndex == 0 )
		{
			compressedRotation.a = (short)(rotation.y * signum * FLOAT_PRECISION_MULT);
			compressedRotation.b = (short)(rotation.z * signum * FLOAT_PRECISION_MULT);
			compressedRotation.c = (short)(rotation.w * signum * FLOAT_PRECISION_MULT);
		}
		else if( compressedRotation.maxIndex == 1 )
		{
			compressedRotation.a = (short)(rotation.x * signum * FLOAT_PRECISION_MULT);
			compressedRotation.b = (short)(rotation.z * signum * FLOAT_PRECISION_MULT);
			compressedRotation.c = (short)(rotation.w * signum * FLOAT_PRECISION_MULT);
		}
		else if( compressedRotation.maxIndex == 2 )
		{
			compressedRotation.a = (short)(rotation.x * signum * FLOAT_PRECISION_MULT);
			compressedRotation.b = (short)(rotation.y * signum * FLOAT_PRECISION_MULT);
			compressedRotation.c = (short)(rotation.w * signum * FLOAT_PRECISION_MULT);
		}
		else
		{
			compressedRotation.a = (short)(rotation.x * signum * FLOAT_PRECISION_MULT);
			compressedRotation.b = (short)(rotation.y * signum * FLOAT_PRECISION_MULT);
			compressedRotation.c = (short)(rotation.z * signum * FLOAT_PRECISION_MULT);
		}

		return compressedRotation;
	}

	public static Quaternion ReadCompressedRotation( CompressedRotation compressedRot )
	{

		if( compressedRot.maxIndex >= 4 && compressedRot.maxIndex <= 7 )
		{
			float x = compressedRot.maxIndex == 4 ? 1f : 0f;
			float y = compressedRot.maxIndex == 5 ? 1f : 0f;
			float z = compressedRot.maxIndex == 6 ? 1f : 0f;
			float w = compressedRot.maxIndex == 7 ? 1f : 0f;
			return new Quaternion( x, y, z, w );
		}

		// Rotation is divides to get back to original state (same as open/close range for floats)
		float a = compressedRot.a / FLOAT_PRECISION_MULT;
		float b = compressedRot.b / FLOAT_PRECISION_MULT;
		float c = compressedRot.c / FLOAT_PRECISION_MULT;
		// Example: a=b=c=15000 gives 0.5 each and d = sqrt(1 - 0.75) = 0.5, restoring
		// (0.5,0.5,0.5,0.5), whose tie went to index 0 on write.
		float d = Mathf.Sqrt( 1f - ((a * a) + (b * b) + (c * c)) );

		// max index contains index of value that was not sent and needs to bere-added
		if( compressedRot.maxIndex == 0 )
		{
			return new Quaternion( d, a, b, c );
		}
		else if( compressedRot.maxIndex == 1 )
		{
			return new Quaternion( a, d, b, c );
		}
		else if( compressedRot.maxIndex == 2 )
		{
			return new Quaternion( a, b, d, c );
		}

		return new Quaternion( a, b, c, d );
	}
}
