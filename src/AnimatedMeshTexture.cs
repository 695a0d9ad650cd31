/*
 * Cycles the renderer's main texture through Frames over AnimDuration seconds, running forward or
 * backward by the sign of Dir. It swaps the texture only when the computed frame index changes.
 */
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
public class AnimatedMeshTexture : MonoBehaviour, IPausable
{
	private void Start()
	{
		_uvInterval = 1f / Frames.Length;
		_progressPerFrame = AnimDuration / Frames.Length;
		updateToFrame( 0 );
	}

	private void Update()
	{
		_t += ( Dir * Time.deltaTime );

		// Wraps _t back into the range 0 to AnimDuration for either direction, so a long frame
		// hitch still lands on a valid time.
		if ( Dir > 0 )
		{
			while ( _t > AnimDuration )
				_t -= AnimDuration;
		}
		else
		{
			while ( _t < 0 )
				_t += AnimDuration;
		}

		int frame = 0;
		for ( ; frame < Frames.Length; frame++ )
		{
			// Picks the first frame whose end time reaches _t, with a 0.001 tolerance. For
			// example, 4 frames over 0.5s gives 0.125s each, so _t = 0.2 selects frame 1.
			if ( ( ( frame + 1 ) * _progressPerFrame ) >= ( _t - 0.001f ) )
				break;
		}

		if ( _currentFrame != frame )
			updateToFrame( frame );
	}

	private void updateToFrame( int frame )
	{
		_currentFrame = frame;

		// The instance material changes only this renderer, while sharedMaterial changes every
		// renderer that uses that material.
		if ( !SharedMaterial )
			GetComponent< MeshRenderer >().material.mainTexture = Frames[frame];
		else
			GetComponent< MeshRenderer >().sharedMaterial.mainTexture = Frames[frame];
	}

	public float Offset { get { return _offset; } set { if ( AllowOffset ) Renderer.offsetU = value; _offset = value; } }

	public Texture2D[] Frames;
	public float AnimDuration = 0.5f;
	public int Dir = 1;

	public bool SharedMaterial = false;
	public bool AllowOffset = true;

	public Line2D.Line2DRenderer Renderer;

	private float _offset;

	[ReadOnly][SerializeField]
	private int _currentFrame = 0;

	private float _uvInterval;
	private float _progressPerFrame;
	private float _t;
}
