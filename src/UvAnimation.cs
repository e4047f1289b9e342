/*
 * Scrolls this object's UITexture horizontally every frame, and after a delay enables an assigned
 * position tween and this object's alpha tween.
 */
using UnityEngine;

public class UvAnimation : MonoBehaviour {
    public TweenPosition _TweenPosition;
    TweenAlpha _TweenAlpha;

    UITexture _Texture;
    public float _Width = 2.0f;
    public float _Speed = 0.2f;

    public float _Delay = 1.0f;

    void Awake( ) {
        _Texture = GetComponent<UITexture>( );
        _TweenAlpha = GetComponent<TweenAlpha>( );
        // Invoke finds the method by its string name, so renaming StartAnimation stops the tweens
        // from starting.
        Invoke( "StartAnimation" , _Delay );
    }

    void StartAnimation( ) {
        _TweenPosition.enabled = true;
        _TweenAlpha.enabled = true;
    }
    void Update( ) {

        // The horizontal UV offset grows without bound: at speed 0.2, it is 1.0 after five
        // seconds.
        float rWidth = Time.time * _Speed;
        _Texture.uvRect = new Rect( rWidth , 1.0f , _Width , 1.0f );

    }
}
