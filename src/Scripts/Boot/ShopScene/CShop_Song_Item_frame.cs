/*
 * Lays out a nine-part frame from a size. The centre piece scales to the full size, the edges
 * stretch along one axis and sit at the half-extents, and the corners stay unscaled at the four
 * half-extent points. ExecuteInEditMode runs Start in the editor too, so the serialized size is
 * applied there as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CShop_Song_Item_frame : MonoBehaviour
{
    [System.Serializable]
    public class Reference
    {
        public Transform sp7, sp8, sp9;
        public Transform sp4, sp5, sp6;
        public Transform sp1, sp2, sp3;
    }

    [System.Serializable]
    public class Config
    {
        public float frameWidth;
        public Reference m_ref;
    }

    [SerializeField]
    Vector2 _size;

    public Config config = new Config();

    /// <summary>
    /// The setter rebuilds the layout only when the new size differs from the stored one.
    /// </summary>
    public Vector2 m_size
    {
        get { return _size; }
        set
        {
            if (_size != value)
            {
                _size = value;
                setSize(_size);
            }
        }
    }

    /// <summary>
    /// The serialized _size bypasses the property setter, so the layout is applied once here.
    /// </summary>
    void Start()
    {
        setSize(_size);
    }

    void Update()
    {
    }

    void setSize(Vector2 size)
    {
        _size = size;

        config.m_ref.sp5.transform.localScale = _size;
        config.m_ref.sp4.transform.localScale = new Vector3(1, _size.y, 1);
        config.m_ref.sp6.transform.localScale = new Vector3(1, _size.y, 1);
        config.m_ref.sp8.transform.localScale = new Vector3(_size.x, 1, 1);
        config.m_ref.sp2.transform.localScale = new Vector3(_size.x, 1, 1);

        // For a size of (4, 2), the left and right edges go to x = -2 and x = 2, and the top and
        // bottom edges go to y = 1 and y = -1, all at z = 1.
        config.m_ref.sp4.transform.localPosition = new Vector3(-_size.x * 0.5f, 0, 1);
        config.m_ref.sp6.transform.localPosition = new Vector3(+_size.x * 0.5f, 0, 1);
        config.m_ref.sp8.transform.localPosition = new Vector3(0, +_size.y * 0.5f, 1);
        config.m_ref.sp2.transform.localPosition = new Vector3(0, -_size.y * 0.5f, 1);

        // Corners are placed at z = 0; for a size of (4, 2), they sit at (±2, ±1).
        config.m_ref.sp7.transform.localPosition = new Vector3(-size.x * 0.5f, _size.y * 0.5f, 0);
        config.m_ref.sp9.transform.localPosition = new Vector3(size.x * 0.5f, _size.y * 0.5f, 0);
        config.m_ref.sp1.transform.localPosition = new Vector3(-size.x * 0.5f, -_size.y * 0.5f, 0);
        config.m_ref.sp3.transform.localPosition = new Vector3(size.x * 0.5f, -_size.y * 0.5f, 0);

    }
}
