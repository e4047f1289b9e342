/*
 * Keeps one cached scene object of type T, found on first request and cleared whenever any
 * instance is destroyed.
 */
using UnityEngine;

public class BaseMonoBehaviour<T> : MonoBehaviour where T : class
{
    static T _instance;
    public static T GetInstance()
    {
        if(_instance == null)
        {
            _instance = FindObjectOfType(typeof(T)) as T;
        }
        return _instance;
    }
    void OnDestroy()
    {
        _instance = null;
    }
}
