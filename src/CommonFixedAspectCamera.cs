/*
 * Fits a camera to the _width:_height aspect on any screen. Start reads the Camera once and runs
 * one update method. For an orthographic camera, that method saves the inspector's
 * orthographicSize and then either scales it up to show area beyond the target
 * (_isShowScreenOutside) or narrows camera.rect to a centred strip with black bars. A perspective
 * camera gets the strip unless _isShowScreenOutside is set, in which case its rect stays full.
 */
using UnityEngine;

/// <summary>
/// 上下左右が黒くなっているカメラをセンターに配置。
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Common/Camera/CommonFixedAspectCamera")]
public class CommonFixedAspectCamera : MonoBehaviour
{
	[SerializeField]
	bool _isMonitoringWindowSize;
	[SerializeField]
	bool _isShowScreenOutside;
    [SerializeField]
    int _width = 960;
	[SerializeField]
	int _height = 640;

    /// <summary>
    /// Base size copied from the camera in Start; it stays 100 for a perspective camera, whose path
    /// never reads the camera's size.
    /// </summary>
    float _orthoGraphicSize = 100.0f;
    
    // Use this for initialization
    void Start()
    {
        Camera camera = GetComponent<Camera>();
        if(camera.isOrthoGraphic) {
            _orthoGraphicSize = camera.orthographicSize;
            UpdateOrthoGraphicSize();
        }else{
            UpdatePerspectiveSize();
        }       
    }

    /// <summary>
    /// Width情報を設定する
    /// </summary>
    public int width
    {
        get
        {
            return _width;
        }
        set
        {
            // Only stored here; the viewport is computed from these values only when Start runs.
            _width = value;
        }
    }

    /// <summary>
    /// Height情報を設定する
    /// </summary>
    public int height
    {
        get
        {
            return _height;
        }
        set
        {
            _height = value;
        }
    }

    public bool isMonitoringWindowSize
    {
        get
        {
            return _isMonitoringWindowSize;
        }
        set
        {
            _isMonitoringWindowSize = value;
        }
    }

    public bool isShowScreenOutside
    {
        get
        {
            return _isShowScreenOutside;
        }
        set
        {
            _isShowScreenOutside = value;
        }
    }

    void UpdatePerspectiveSize()
    {
        float h__w = _height / (float)_width;
        if(_isShowScreenOutside == false && (Screen.height > Screen.width * h__w)) {
            float ratio = 1.0f - (Screen.width * h__w / Screen.height);
            if(_isShowScreenOutside == true) {
                camera.orthographicSize = _orthoGraphicSize / ratio;
            } else {
                camera.rect = new Rect(0, ratio * 0.5f, 1, 1-ratio);
            }
        }else{
            if(_isShowScreenOutside == true) {
                camera.orthographicSize = _orthoGraphicSize;
                camera.rect = new Rect(0,0,1,1);
            } else {
                float ratio = Screen.height / h__w / Screen.width;
                ratio = 1.0f - ratio;
                camera.rect = new Rect(ratio * 0.5f, 0, 1-ratio, 1);
            }
        }
    }
    
    void UpdateOrthoGraphicSize()
    {
        float h__w = _height / (float)_width;

        // The screen is taller than the target. For example, target 960x640 gives h__w 0.667, and
        // a 640x1136 screen needs only 427 pixels of height, so ratio = 427/1136 ≈ 0.376.
        if(Screen.height > Screen.width * h__w ) {
            float ratio = (Screen.width * h__w /  Screen.height);        
            if(_isShowScreenOutside == true) {
                camera.orthographicSize = _orthoGraphicSize / ratio;
            } else { 
                // ratio becomes the unused height fraction, split evenly: 0.624 gives rect y 0.312
                // and height 0.376, with bars above and below.
                ratio = 1.0f - ratio;
                camera.rect = new Rect(0, ratio * 0.5f, 1, 1-ratio);
            }     
        }else{
            camera.orthographicSize = _orthoGraphicSize;
            if(_isShowScreenOutside == true) {
                camera.rect = new Rect(0,0,1,1);
            } else {
                //幅のレイを作る
                float ratio = Screen.height / h__w / Screen.width;
                // On a 1136x640 screen, ratio = 640/0.667/1136 ≈ 0.845 of the width is used; 1 -
                // 0.845 = 0.155 leaves bars of 0.0775 on each side.
                ratio = 1.0f - ratio;
                camera.rect = new Rect(ratio * 0.5f, 0, 1-ratio, 1);
            }
            
        }
    }
}
