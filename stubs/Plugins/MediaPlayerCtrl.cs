// Stand-in for the video-texture plug-in: nothing is decoded or drawn. A loaded video plays for
// `length` seconds of game time, then OnEnd fires once.
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public string m_strFileName;
    public delegate void VideoEnd();
    public VideoEnd OnEnd;

    // The length of every video, in seconds.
    public float length = 3;

    string loadedFile;
    float endTime = -1;

    public void Load(string strFileName)
    {
        string path = strFileName.StartsWith("file://") ? strFileName.Substring("file://".Length) : strFileName;
        loadedFile = File.Exists(path) ? path : null;
        if (loadedFile == null)
            Debug.LogError("MediaPlayerCtrl: no video at " + strFileName);
    }

    public void UnLoad()
    {
        Stop();
        loadedFile = null;
    }

    public void Play()
    {
        if (loadedFile != null)
            endTime = Time.time + length;
    }

    public void Stop()
    {
        endTime = -1;
    }

    void Update()
    {
        if (endTime >= 0 && Time.time >= endTime)
        {
            endTime = -1;
            OnEnd?.Invoke();
        }
    }
}
