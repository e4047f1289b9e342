/*
 * Uploads image bytes as a form and loads remote images into UI textures. Awake sets the static
 * instance that GetSingleton returns. AddTexture waits for the end of the frame, then posts the
 * bytes as the "avatar" field. NetworkTexture, started as a coroutine by the caller, polls the
 * download frame by frame before assigning its texture.
 */
using UnityEngine;
using System.Collections;

public class UploadFile : MonoBehaviour
{
    static UploadFile Instance;

    private string url = Const.NET.UPLOAD_FILE;
    string path;

    void Awake()
    {
        // If several objects exist, the last one to wake is the one GetSingleton returns.
        Instance = this;
        path = Application.persistentDataPath + "/ceshi.png";
    }

    public static UploadFile GetSingleton()
    {
        return Instance;
    }

    void Start()
    {
    }

    public void AddTexture(byte[] bytes)
    {
        StartCoroutine(UploadTexture2d(bytes));
    }

    IEnumerator UploadTexture2d(byte[] bytes)
    {
        yield return new WaitForEndOfFrame();
        
        WWWForm form = new WWWForm();
        form.AddBinaryData("avatar", bytes);
        WWW www = new WWW(url, form);
        StartCoroutine(PostData(www));
    }

    IEnumerator PostData(WWW www)
    {
        yield return www;
    }

    public void GetTexture(int tag,UITexture Tex)
    {
    }

    public IEnumerator NetworkTexture(string name, UITexture Tex)
    {
        string path = "http://assets.example:8988/" + name;
        WWW www = new WWW(path);

        while (!www.isDone)
        {
            yield return null;
        }

        // 加载完成
        yield return www;
        Tex.mainTexture = www.texture; 
    }

    public void StorePhoto(string name, byte[] byt)
    {
        // Every call writes the same file set in Awake and replaces what was there.
        System.IO.File.WriteAllBytes(path, byt);
    }
}
