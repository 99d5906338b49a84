using UnityEngine;

public class Animated_Texture : MonoBehaviour 
{
    Vector2 _size;
    Renderer _myRenderer;
    public int _uvTieX = 1;
    public int _uvTieY = 1;
    public int _fps = 10;
    int _lastIndex = -1;
    void Start()
    {
        // Each frame occupies 1/tiles of the texture, e.g. a 4x2 sheet gives a size of (0.25,
        // 0.5).
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
        //Get the renderer component
        _myRenderer = GetComponent<Renderer>();
        //Check if the renderer component has been attached
        if (_myRenderer == null)
            enabled = false;
    }

    void Update()
    {
        // Frame advances with level time and wraps after the last tile; with 10 fps and 8 tiles,
        // 1.25 s gives index 12 % 8 = 4.
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);

        if (index != _lastIndex)
        {
            // split into horizontal and vertical index
            int uIndex = index % _uvTieX;
            // Frames run left to right, then top to bottom, so index 5 on a 4-wide sheet is column
            // 1, row 1.
            int vIndex = index / _uvTieX;

            // build offset
            // v coordinate is the bottom of the image in opengl so we need to invert.
            Vector2 offset = new Vector2(uIndex * _size.x, 1.0f - _size.y - vIndex * _size.y);

            // Only touches the material when the frame changes; accessing material creates a
            // per-renderer copy.
            _myRenderer.material.SetTextureOffset("_MainTex", offset);
            _myRenderer.material.SetTextureScale("_MainTex", _size);
            _lastIndex = index;
        }
    }
}
