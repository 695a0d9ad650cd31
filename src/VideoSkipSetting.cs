/*
 * On Awake, scales a VideoPlayer's audio by the stored SFX or music volume percentage, chosen by
 * VolumeType.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoSkipSetting : MonoBehaviour
{
	private void Awake()
	{
		VideoPlayer player = GetComponent<VideoPlayer>();

		float volume = (
			( VolumeType == e_VolumeType.Sfx )
				? ( PlayerPrefs.GetInt( "VOLUME_SFX", 100 ) / 100f )
				: ( PlayerPrefs.GetInt( "VOLUME_MUSIC", 100 ) / 100f )
		);

		if ( player.audioOutputMode == VideoAudioOutputMode.Direct )
		{
			if ( player.audioTrackCount > 0 )
			{
				// Direct output scales only the first audio track; for example, a stored 50 halves
				// it. Other output modes scale an attached AudioSource instead.
				player.SetDirectAudioVolume( ushort.MinValue, ( player.GetDirectAudioVolume( ushort.MinValue ) * volume ) );
			}
		}
		else
		{
			AudioSource source = GetComponent<AudioSource>();

			if ( source != null )
			{
				source.volume = ( source.volume * volume );
			}
		}
	}

	public enum e_VolumeType
	{
		Sfx,
		Music,
	}

	public e_VolumeType VolumeType;
	public float SkipPoint = 0.75f;
}
