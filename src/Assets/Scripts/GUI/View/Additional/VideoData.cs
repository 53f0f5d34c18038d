/*
 * Holder for a video's path, preview texture, movie texture and audio clip, all initially empty or
 * null.
 */
using UnityEngine;

public class VideoData
{
	public VideoData()
	{
		videoPath = string.Empty;
		preview = null;
		movie = null;
        audioClip = null;
	}

	public string videoPath { get; set; }
	public Texture preview { get; set; }
	public MovieTexture movie { get; set; }
    public AudioClip audioClip { get; set; }
}
