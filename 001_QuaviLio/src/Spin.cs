using UnityEngine;

public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3( 0f, 0.1f, 0f );
	private Rigidbody mRb;
	private Transform mTrans;

	// Use this for initialization
	void Start()
	{
		mTrans = transform;
		mRb = GetComponent<Rigidbody>();
	}

	// Update is called once per frame
	void Update()
	{
		if ( mRb == null )
		{
			ApplyDelta( Time.deltaTime );
		}
	}

	/// <summary>
	/// A rigidbody turns in FixedUpdate through MoveRotation so physics moves it, else the
	/// transform turns each frame.
	/// </summary>
	void FixedUpdate()
	{
		if ( mRb != null )
		{
			ApplyDelta( Time.deltaTime );
		}
	}

	public void ApplyDelta( float delta )
	{
		// Converts turns to degrees, e.g. 0.1 turns per second over 0.5 s gives 18 degrees.
		delta *= 360f;

		// Create the rotation we need to be at in the next 'delta'
		Quaternion rot = Quaternion.Euler( rotationsPerSecond * delta );

		if ( mRb == null )
		{
			mTrans.rotation = mTrans.rotation * rot;
		}
		else
		{
			mRb.MoveRotation( mRb.rotation * rot );
		}
	}
}
