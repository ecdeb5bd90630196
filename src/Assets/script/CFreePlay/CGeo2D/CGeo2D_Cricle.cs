/*
 * Builds a flat ring or partial ring in the XZ plane as a strip of quads between an inner radius
 * (radius minus thickness) and an outer radius, covering the fraction of a full circle. Init
 * computes the segment counts, fills vertex, uv, color and triangle arrays and replaces any mesh
 * it built before. The radius and thickness setters either rebuild through Init or move existing
 * vertices in place through setRadius; the fraction and color setters rebuild whenever the value
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class CGeo2D_Cricle : CGeo2D
{
    /// <summary>
    /// Minimum change before the radius or thickness setters touch the mesh; smaller steps still
    /// store the value and accumulate until they cross it.
    /// </summary>
    public float threshold = 0.02f;

    public int sides = 8;
    /// <summary>
    /// When true, the radius and thickness setters never change the mesh, and Init optimizes it.
    /// </summary>
    public bool readOnly = true;
    [Header("Constant Setting")]
    public MeshFilter meshFilter;

    [SerializeField]
    private float _radius = 1f;
    private float _radiusOld = 1f;
    public float m_radius
    {
        get
        {
            return _radius;
        }
        set
        {
            _radius = value;
            if (!readOnly && Mathf.Abs(_radiusOld - _radius) >= threshold )
            {
                _radiusOld = _radius;

                // With sides 0 the segment count depends on radius, so a full rebuild is needed;
                // otherwise the vertex count is unchanged and positions are rewritten in place.
                if (sides == 0 || meshFilter.sharedMesh == null)
                    Init(_radius, _thickness, _fraction, _color);
                else
                {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setRadius(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }

    [SerializeField]
    private float _thickness = 0.2f;
    private float _thicknessOld = 0.2f;
    public float m_thickness
    {
        get
        {
            return _thickness;
        }
        set
        {
            _thickness = value;
            if (!readOnly && Mathf.Abs(_thicknessOld - _thickness) >= threshold)
            {
                _thicknessOld = _thickness;

                if (sides == 0 || meshFilter.sharedMesh == null)
                    Init(_radius, _thickness, _fraction, _color);
                else
                {
                    Vector3[] vertices = meshFilter.sharedMesh.vertices;
                    setRadius(vertices);
                    meshFilter.sharedMesh.vertices = vertices;
                }
            }
        }
    }

    [SerializeField, Range(0f, 1f)]
    private float _fraction = 0.5f;
    private float _fractionOld = 0.5f;
    public float m_fraction
    {
        get
        {
            return _fraction;
        }
        set
        {
            // Compares the clamped value, so 1.4 is treated as 1.
            if (_fractionOld != Mathf.Clamp01(value))
            {
                _fraction = Mathf.Clamp01(value);
                _fractionOld = _fraction;
                Init(_radius, _thickness, _fraction, _color);
            }
        }
    }
    private Mesh _mesh;
    /// <summary>
    /// Segments actually built; _sidesOfCircle is the segment count of a full circle.
    /// </summary>
    private int _sidesGenerated = 8;
    private int _sidesOfCircle = 8;


    [SerializeField]
    private Color _color = Color.white;
    private Color _colorOld = Color.black;

    public override Color m_color
    {
        get
        {
            return _color;
        }
        set
        {
            if (_colorOld != value)
            {
                _color = value;
                _colorOld = value;
                Init(_radius, _thickness, _fraction, _color);
            }
        }
    }

    void Start()
    {
        Init(m_radius, m_thickness, m_fraction, _color);
    }

    void Reset()
    {
        meshFilter = GetComponent<MeshFilter>();
        Init(m_radius, m_thickness, m_fraction, _color);

        var meshRend = GetComponent<MeshRenderer>();
        if (meshRend != null)
        {
            meshRend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRend.receiveShadows = false;
        }
    }

    void OnEnable()
    {
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
            Init(m_radius, m_thickness, m_fraction, _color);
        }

        // Turns itself off once the mesh exists; enabling it again runs this check again.
        this.enabled = false;
    }

    public void Init(float radius, float thickness, float fraction, Color color)
    {
        _radius = radius;
        _radiusOld = radius;
        _thickness = thickness;
        _thicknessOld = thickness;
        _fraction = fraction;
        _fractionOld = fraction;
        _color = color;

        if (sides == 0)
        {
            // E.g. radius 1: Asin(0.1) is about 0.1002, and 2π / 0.1002 is about 62.7, giving 62
            // segments; at least 3 are kept.
            _sidesOfCircle = Mathf.FloorToInt(2 * Mathf.PI / Mathf.Asin(0.1f / radius));
            _sidesOfCircle = Mathf.Max(_sidesOfCircle, 3);
            _sidesGenerated = Mathf.CeilToInt(_sidesOfCircle * _fraction);
        }
        else
        {
            _sidesOfCircle = sides;
            _sidesGenerated = Mathf.CeilToInt(sides * _fraction);
        }



        Mesh mesh = new Mesh();
        // Inner vertices sit at 0..n and outer at n+1..2n+1, where n is _sidesGenerated; sides 8
        // with fraction 0.5 gives n 4, 10 vertices and 24 triangle indices.
        Vector3[] verticies = new Vector3[2 * (_sidesGenerated + 1)];
        Vector2[] uv = new Vector2[2 * (_sidesGenerated + 1)];
        Color[] colors = new Color[2 * (_sidesGenerated + 1)];
        int[] traingles = new int[6 * _sidesGenerated];

        setRadius(verticies);


        for (int i = 0; i < verticies.Length; i++)
        {
            colors[i] = color;
        }


        for (int i = 0; i < _sidesGenerated + 1; i++)
        {
            float angle = (float)i / (_sidesGenerated);
            // Every inner vertex maps to the uv centre, and each outer one to a point from Sin and
            // Cos of i/n.
            uv[i] = new Vector2(0.5f, 0.5f);
            uv[i + _sidesGenerated + 1] = new Vector2(0.5f * (Mathf.Sin(angle) + 1), 0.5f * (Mathf.Cos(angle) + 1));
        }

        for (int i = 0; i < _sidesGenerated; i++)
        {
            // Segment i is two triangles: (inner i, outer i, outer i+1) and (inner i+1, inner i,
            // outer i+1).
            traingles[6 * i] = i;
            traingles[6 * i + 1] = i + _sidesGenerated + 1;
            traingles[6 * i + 2] = i + _sidesGenerated + 1 + 1;
            traingles[6 * i + 3] = i + 1;
            traingles[6 * i + 4] = i;
            traingles[6 * i + 5] = i + _sidesGenerated + 1 + 1;

        }

        //set mesh
        mesh.vertices = verticies;
        mesh.uv = uv;
        mesh.triangles = traingles;
        mesh.colors = colors;

        // Optimize may reorder vertices, and editable meshes are later rewritten by index in
        // setRadius.
        if (readOnly)
            mesh.Optimize();

        MeshFilter meshFilter = this.GetComponent<MeshFilter>();
        // The previous generated mesh is destroyed so that each rebuild leaves no orphan mesh;
        // DestroyImmediate also works in edit mode.
        if (_mesh != null)
            DestroyImmediate(_mesh);
        _mesh = mesh;
        meshFilter.sharedMesh = mesh;
    }

    void setRadius(Vector3[] vertices)
    {
        float inner = m_radius - m_thickness;
        float outer = m_radius;


        int count = _sidesGenerated + 1;

        for (int i = 0; i < count; i++)
        {
            // Starts at +Z (sin 0, cos 1) and steps 2π/_sidesOfCircle toward +X.
            float angle = 2 * Mathf.PI / _sidesOfCircle * (i);

            vertices[i] = new Vector3(inner * Mathf.Sin(angle), 0f,
                     inner * Mathf.Cos(angle));
            vertices[i + _sidesGenerated + 1] = new Vector3(outer * Mathf.Sin(angle), 0f,
                     outer * Mathf.Cos(angle));
        }

        // Leftover of fraction inside one segment, as a share of it: sides 8, fraction 0.3 gives
        // 0.05 / 0.125 = 0.4 with 3 segments, so the last vertices sit 40% of the way along the
        // third segment.
        float fract = _fraction % (1f / _sidesOfCircle) / (1f / _sidesOfCircle);
        // At fraction 1 the remainder is about 0, which would leave the end unpulled; forcing 1
        // keeps the full last segment.
        if (_fraction == 1)
            fract = 1f;
        if (fract != 0)
        {
            vertices[count - 1] = Vector3.Lerp(vertices[count - 2], vertices[count - 1], fract);
            // count + n is the last outer vertex and count - 1 + n the one before it.
            vertices[count + _sidesGenerated] = Vector3.Lerp(vertices[count - 1 + _sidesGenerated], vertices[count + _sidesGenerated], fract);
        }
    }

}
