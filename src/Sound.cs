using UnityEngine;

/// <summary>
/// Background music per scene and one-shot sound effects, clips from Resources "Sound/<name>" (a
/// missing clip plays nothing). Made on first use and kept across scenes. The music and sound
/// switches are kept in sound.dy beside the cookie.
/// </summary>
public class Sound : MonoBehaviour
{
    private static Sound _instance = null;
    public static Sound instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("Sound");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Sound>();
                _instance.init();
            }
            return _instance;
        }
    }

    private static string PATH { get { return Util.assetsPath + "/sound.dy"; } }

    public bool music = true;   //背景音乐开关
    public bool sound = true;   //音效开关

    private AudioSource bgm;
    private AudioSource effect;
    private string bgmName = null;

    private void init()
    {
        bgm = gameObject.AddComponent<AudioSource>();
        bgm.loop = true;
        effect = gameObject.AddComponent<AudioSource>();
        string saved = Util.load(PATH);
        if (saved != null)
        {
            string[] flags = saved.Split(',');
            music = flags[0] == "1";
            sound = flags[1] == "1";
        }
    }

    /// <summary>
    /// Plays a sound effect once, unless sound is off.
    /// </summary>
    public void Play(string name)
    {
        if (!sound)
            return;
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip != null)
            effect.PlayOneShot(clip);
    }

    public void setLogin()
    {
        playMusic("MusicLogin");
    }

    public void setLoading()
    {
        playMusic("MusicLoading");
    }

    public void setMain()
    {
        playMusic("MusicMain");
    }

    /// <summary>
    /// Turns the background music on or off and keeps the choice.
    /// </summary>
    public void setMusic(bool on)
    {
        music = on;
        store();
        if (music)
            bgm.Play();
        else
            bgm.Stop();
    }

    /// <summary>
    /// Turns the sound effects on or off and keeps the choice.
    /// </summary>
    public void setSound(bool on)
    {
        sound = on;
        store();
    }

    // The same music asked again keeps playing from where it is.
    private void playMusic(string name)
    {
        if (name == bgmName)
            return;
        bgmName = name;
        bgm.Stop();
        bgm.clip = Resources.Load<AudioClip>("Sound/" + name);
        if (music && bgm.clip != null)
            bgm.Play();
    }

    private void store()
    {
        Util.save(PATH, (music ? "1" : "0") + "," + (sound ? "1" : "0"));
    }
}
