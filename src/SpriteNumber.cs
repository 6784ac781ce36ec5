using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Container class for SpriteSet based numbers.  Includes updating and anchoring functionality.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpriteNumber : MonoBehaviour
{
    [SerializeField]
    private SpriteSet    _spriteSet;

    [SerializeField]
    private int            _spacing;

    [SerializeField]
    private bool        _monoSpace;

    [SerializeField]
    private bool        _leadingZeroes;

    [SerializeField]
    private int            _maxDigits = 7;

    [SerializeField]
    private int            _number;

    public string[]        guids;

    [SerializeField]
    private Vector3[]    _vertices;

    [SerializeField]
    private Vector2[]    _uvs;

    [SerializeField]
    private Mesh        _mesh;
    
    [SerializeField]
    private Number[]    _numbers;

    [SerializeField]
    private Alignment    _alignment;

    [SerializeField]
    private Transform    _anchored;

    [SerializeField]
    private Vector2        _anchoredOffset;

    [SerializeField]
    private Alignment    _anchoredAlignment;

    public string        watchedValue = string.Empty;

    public delegate int IntDelegate();

    private IntDelegate    _valueDelegate;

    private int            _updatedNumber = -1;

    private float        _width;

    /// <summary>
    /// Gets/sets the SpriteSet backing this number.
    /// </summary>
    public SpriteSet spriteSet
    {
        get { return _spriteSet; }
        set
        {
            if( _spriteSet != value && value != null )
            {
                _spriteSet = value;
                renderer.sharedMaterial = _spriteSet.translucentMaterial;
            }
        }
    }

    /// <summary>
    /// Gets/sets the number this SpriteNumber represents.
    /// </summary>
    public int number
    {
        get { return _number; }
        set
        {
            if( value != _number )
            {
                if( _valueDelegate != null )
                {
                    Debug.LogWarning( "Set value on SpriteNumber (" + gameObject.name + ") which is already watching another variable" );
                    _valueDelegate = null;
                    enabled = false;
                }
                _number = value;
                UpdateMesh();
            }
        }
    }

    /// <summary>
    /// Gets/sets how much space to put between digits.  Note this circumvents any left/center/right
    /// or leading zero formatting.
    /// </summary>
    public int spacing
    {
        get { return _spacing; }
        set
        {
            if( value != _spacing )
            {
                _spacing = value;
                Setup(true);
            }
        }
    }

    /// <summary>
    /// Gets/sets whether or not to use space all numbers out evenly.  Note this circumvents any left/center/right
    /// or leading zero formatting.  Settings this will trigger a mesh rebuild.
    /// </summary>
    public bool monoSpace
    {
        get { return _monoSpace; }
        set
        {
            if( value != _monoSpace )
            {
                _monoSpace = value;
                Setup(true);
            }
        }
    }

    /// <summary>
    /// Gets/sets whether to always display for digits.
    /// </summary>
    public bool leadingZeroes
    {
        get { return _leadingZeroes; }
        set
        {
            if( value != _leadingZeroes )
            {
                _leadingZeroes = value;
                Setup(true);
            }
        }
    }

    /// <summary>
    /// Gets/sets the maximum digits this will display.  If the value is greater than the number of digits
    /// this can represent, the mesh will be rebuilt.  If it's smaller, empty triangles will be created
    /// instead.  The mesh rebuild is more expensive, so set this value sparingly.
    /// </summary>
    public int maxDigits
    {
        get { return _maxDigits; }
        set
        {
            if( value != _maxDigits )
            {
                _maxDigits = Mathf.Max( value, 1 );
                Setup( true );
            }
        }
    }

    /// <summary>
    /// Gets/sets whether numbers should be anchored left, center, or right.  Will trigger a mesh
    /// rebuild automatically.
    /// </summary>
    public Alignment alignment
    {
        get { return _alignment; }
        set
        {
            if( value != _alignment )
            {
                _alignment = value;
                Setup(true);
            }
        }
    }

    /// <summary>
    /// Gets/sets a transform to anchor relative to.
    /// </summary>
    public Transform anchored
    {
        get { return _anchored; }
        set
        {
            if( value != _anchored )
            {
                _anchored = value;
                Setup();
            }
        }
    }

    /// <summary>
    /// Gets/sets the offset from the transform to anchor relative to (does not include
    /// the width of the sprite numbers, only considers alignment).
    /// </summary>
    public Vector2 anchoredOffset
    {
        get { return _anchoredOffset; }
        set
        {
            if( (_anchoredOffset - value).sqrMagnitude > 0.00001f )
            {
                _anchoredOffset = value;
                Setup();
            }
        }
    }

    /// <summary>
    /// Gets/sets whether to anchor numbers to the left, center, or right of the
    /// anchored transform.
    /// </summary>
    public Alignment anchoredAlignment
    {
        get { return _anchoredAlignment; }
        set
        {
            if( value != _anchoredAlignment )
            {
                _anchoredAlignment = value;
                Setup();
            }
        }
    }

    protected void Awake()
    {
        // Starting one below the current number makes the first Update call see a change and
        // rebuild the mesh even when the watched value equals the serialized number.
        _updatedNumber = _number - 1;
        // The component stays disabled unless a handler is found, so Update only runs while a
        // value is being watched.
        enabled = false;

        if( !string.IsNullOrEmpty( watchedValue ) )
        {
            char[]    tokens = { '.' };

            // Three parts read as "GameObject.Script.Member" and two as "Type.Member"; empty
            // segments from doubled dots are dropped before counting, so "a..b" counts as two
            // parts.
            string[] separated = watchedValue.Split( tokens, StringSplitOptions.RemoveEmptyEntries );

            if( separated.Length == 3 )
            {
                string goName = separated[0].Trim();
                string scriptType = separated[1].Trim();
                string propType = separated[2].Trim();

                SetupInstanceHandler( goName, scriptType, propType );
            }
            else if( separated.Length == 2 )
            {
                string scriptType = separated[0].Trim();
                string propType = separated[1].Trim();

                SetupStaticHandler( scriptType, propType );
            }
            else
            {
                Debug.LogWarning( "Handler on " + gameObject.name +" has invalid format." );
            }
        }

        Setup();
    }

    private void    SetupStaticHandler( string __scriptType, string __member )
    {
        // Type.GetType with a bare name only resolves types from the calling assembly or mscorlib
        // unless the string is assembly-qualified.
        Type scriptType = Type.GetType( __scriptType );

        if( scriptType == null )
        {
            Debug.LogWarning( "Unable to find script " + __scriptType + " - cannot use handler" );
            return;
        }

        MemberInfo[] members = scriptType.GetMember( __member, BindingFlags.Public | BindingFlags.Static );

        if( members.Length == 0 )
        {
            Debug.LogWarning( "Unable to find member " + watchedValue + " - cannot watch." );
            return;
        }

        // If several members share the name, the last int-returning one found wins, since each
        // match overwrites the delegate.
        for( int ii = 0; ii < members.Length; ii++ )
        {
            MemberInfo minfo = members[ii];

            if( minfo.MemberType == MemberTypes.Property )
            {
                // GetProperty by name alone throws AmbiguousMatchException when the property is
                // overloaded, for example by an indexer with that name.
                PropertyInfo pinfo = scriptType.GetProperty( __member );
                MethodInfo mInfo = pinfo.GetGetMethod();

                if( mInfo.ReturnType != typeof( int ) )
                {
                    continue;
                }

                // A null target binds the delegate to a static getter; the getter must take no
                // parameters to fit IntDelegate.
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate( typeof( IntDelegate ), null, mInfo );
                // Reading once here lets the first Setup draw the watched value instead of the
                // serialized one.
                _number = _valueDelegate();
            }
            else if( minfo.MemberType == MemberTypes.Method )
            {
                MethodInfo method = scriptType.GetMethod( __member );

                if( method.ReturnType != typeof( int ) )
                {
                    continue;
                }

                _valueDelegate = (IntDelegate)Delegate.CreateDelegate( typeof( IntDelegate ), null, method );
                _number = _valueDelegate();
            }
        }

        if( _valueDelegate == null )
        {
            Debug.LogWarning( "Could not find method or property of type int with name: " + __member);
        }
        else
        {
            enabled = true;
        }
    }

    private void    SetupInstanceHandler( string __goName, string __scriptType, string __member )
    {
        // GameObject.Find only returns active objects, so a watched object that starts inactive is
        // never found.
        GameObject to = GameObject.Find( __goName );

        if( to == null )
        {
            Debug.LogWarning( "Unable to find GameObject: " + __goName + " - cannot watch member." );
            return;
        }

        // The string overload of GetComponent looks up the script by its type name.
        Component component = to.GetComponent( __scriptType );

        if( component == null )
        {
            Debug.LogWarning( "Unable to find script on " + __goName + ": " + __scriptType + " - cannot watch member" );
            return;
        }

        // With no binding flags, GetMember returns public instance and static members alike.
        MemberInfo[] members = component.GetType().GetMember( __member );

        if( members.Length == 0 )
        {
            Debug.LogWarning( "Unable to find member " + watchedValue + " - cannot watch." );
            return;
        }
        
        for( int ii = 0; ii < members.Length; ii++ )
        {
            MemberInfo minfo = members[ii];

            if( minfo.MemberType == MemberTypes.Property )
            {
                PropertyInfo pinfo = component.GetType().GetProperty( __member );
                MethodInfo mInfo = pinfo.GetGetMethod();

                if( mInfo.ReturnType != typeof( int ) )
                {
                    continue;
                }

                // The delegate is bound to this component instance, so it keeps reading that
                // instance for as long as the delegate is held; a static getter is bound to none.
                _valueDelegate = (IntDelegate)Delegate.CreateDelegate( typeof( IntDelegate ), mInfo.IsStatic ? null : component, mInfo );
                _number = _valueDelegate();
            }
            else if( minfo.MemberType == MemberTypes.Method )
            {
                MethodInfo method = component.GetType().GetMethod( __member );

                if( method.ReturnType != typeof( int ) )
                {
                    continue;
                }

                _valueDelegate = (IntDelegate)Delegate.CreateDelegate( typeof( IntDelegate ), method.IsStatic ? null : component, method );
                _number = _valueDelegate();
            }
        }

        if( _valueDelegate == null )
        {
            Debug.LogWarning( "Could not find method or property of type int with name: " + __member);
        }
        else
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Causes the mesh to rebuild itself.  UVs are not rebuilt unless specified.
    /// </summary>
    [SpriteSetUpdateCallback]
    public void Setup()
    {
        Setup( false );
    }

    public void    Setup( bool __clearMesh )
    {
        // This scans every SpriteNumber in the scene on each Setup, so its cost grows with the
        // number of instances.
        SpriteNumber[] spr = (SpriteNumber[])FindObjectsOfType( typeof( SpriteNumber ) );

        for( int ii = 0; ii < spr.Length; ii++ )
        {
            if( spr[ii] == this )
            {
                continue;
            }

            MeshFilter mfilter = spr[ii].GetComponent<MeshFilter>();

            //	Don't share a mesh with another SpriteNumber in the scene.
            if( mfilter != null && mfilter.sharedMesh == _mesh )
            {
                // Duplicating a GameObject copies the mesh reference, so a new mesh is made to
                // keep the copies from overwriting each other's vertices.
                _mesh = null;
                break;
            }
        }

        if( _mesh == null || __clearMesh )
        {
            if( _mesh != null )
            {
                _mesh.Clear();
            }
            else
            {
                _mesh = new Mesh();
            }

            // Four vertices per digit slot; sizing by maxDigits means changing maxDigits needs a
            // cleared rebuild, or UpdateMesh would index past the array.
            _vertices = new Vector3[4 * maxDigits];
            _uvs = new Vector2[4 * maxDigits];

            for( int ii = 0; ii < maxDigits; ii++ )
            {
                _vertices[ii * 4 + 0] = new Vector3( 0, 0, 0 );
                _vertices[ii * 4 + 1] = new Vector3( 0, 0, 0 );
                _vertices[ii * 4 + 2] = new Vector3( 0, 0, 0 );
                _vertices[ii * 4 + 3] = new Vector3( 0, 0, 0 );
                
                _uvs[ii * 4 + 0] = new Vector2( 0, 0 );
                _uvs[ii * 4 + 1] = new Vector2( 0, 1 );
                _uvs[ii * 4 + 2] = new Vector2( 1, 1 );
                _uvs[ii * 4 + 3] = new Vector2( 1, 0 );
            }

            // Six indices form two triangles per quad, (0,1,2) and (2,3,0), with corners in the
            // order bottom-left, top-left, top-right, bottom-right.
            int[] triangles = new int[6 * maxDigits];

            for( int ii = 0; ii < maxDigits; ii++ )
            {
                triangles[ii * 6 + 0] = ii * 4 + 0;
                triangles[ii * 6 + 1] = ii * 4 + 1;
                triangles[ii * 6 + 2] = ii * 4 + 2;
                triangles[ii * 6 + 3] = ii * 4 + 2;
                triangles[ii * 6 + 4] = ii * 4 + 3;
                triangles[ii * 6 + 5] = ii * 4 + 0;
            }

            _mesh.vertices = _vertices;
            _mesh.uv = _uvs;
            _mesh.triangles = triangles;
        }

        // Exactly ten GUIDs are needed, indexed by digit value 0 to 9; any other count leaves the
        // previous digit data in place.
        if( guids != null && guids.Length == 10 )
        {
            _numbers = new Number[10];

            for( int ii = 0; ii < _numbers.Length; ii++ )
            {
                SpriteSet.Sprite sprite = spriteSet.FindByGUID( guids[ii] );

                if( sprite == null )
                {
                    Debug.Log( "Please assign GUID for number " + ii + ": " + guids[ii] );
                    // One missing sprite disables drawing entirely, because UpdateMesh returns
                    // early while _numbers is null.
                    _numbers = null;
                    break; //	Stop trying to init.
                }

                float width = sprite.pixelSize.x;

                _numbers[ii] = new Number();

                _numbers[ii].guid = guids[ii];
                _numbers[ii].width = width;

                //	Handling monospacing was a pain.  This works, don't be mad at messy.
                float spriteLeft = _monoSpace ? Mathf.RoundToInt( -width * 0.5f + _spacing / 2 ) - _spacing : -width;

                float spriteRight = spriteLeft + sprite.pixelSize.x;
                // The sprite's trimmed padding lifts the glyph so digits with different trims
                // still share a baseline.
                float spriteBottom = sprite.padding.y;
                float spriteTop = spriteBottom + sprite.pixelSize.y;

                _numbers[ii].vertices = new Vector3[4];
                _numbers[ii].vertices[0] = new Vector3( spriteLeft, spriteBottom, 0 );
                _numbers[ii].vertices[1] = new Vector3( spriteLeft, spriteTop, 0 );
                _numbers[ii].vertices[2] = new Vector3( spriteRight, spriteTop, 0 );
                _numbers[ii].vertices[3] = new Vector3( spriteRight, spriteBottom, 0 );

                Rect source = sprite.source;

                _numbers[ii].uvs = new Vector2[4];
                _numbers[ii].uvs[0] = new Vector2( source.x, source.y );    //  BL
                _numbers[ii].uvs[1] = new Vector2( source.x, source.y + source.height );    //  TL
                _numbers[ii].uvs[2] = new Vector2( source.x + source.width, source.y + source.height ); //  TR
                _numbers[ii].uvs[3] = new Vector2( source.x + source.width, source.y ); //  BR
            }
        }

        UpdateMesh();

        GetComponent<MeshFilter>().sharedMesh = _mesh;
    }

    private void    UpdateMesh()
    {
        // This also guards against running before Setup has built the digit table.
        if( _numbers == null || _numbers.Length != 10 )
        {
            return;
        }

        // The sign is dropped and no minus glyph exists, so -42 draws as 42.
        int value = Mathf.Abs( _number );

        float width = 0;

        // Digits are laid out from least significant, right to left: each new digit is shifted
        // left by the accumulated width.
        for( int ii = 0; ii < maxDigits; ii++ )
        {
            if( ii > 0 )
            {
                width += spacing;
            }

            //  Find out which number is current.
            int num = value % 10;
            Number number = _numbers[num];

            for( int jj = 0; jj < 4; jj++ )
            {
                _vertices[ii * 4 + jj] = number.vertices[jj] - Vector3.right * width;
                _uvs[ii * 4 + jj] = number.uvs[jj];
            }

            //  Chop off previous digit
            value /= 10;

            //  If not monospace, slide character backwards.
            if( !_monoSpace )
            {
                width += number.width;
            }

            //  If we have run out of numbers and are not using
            //  leading zeroes, trash the rest of the triangles.
            if( value == 0 && !_leadingZeroes )
            {
                for( int jj = (ii + 1) * 4; jj < _vertices.Length; jj++ )
                {
                    _vertices[jj] = Vector3.zero;
                }

                break;  //  don't bother checking more.
            }
        }

        //  This is a hack to auto-fill our spacing for the numbers
        //  without having to calculate spacing requirements + widths.
        if( _monoSpace )
        {
            // Mono glyphs sit one spacing left of their cell, so one extra spacing is added to get
            // the full drawn width.
            width += spacing;
        }

        _width = width;

        float startingX = 0;

        if( _alignment == Alignment.Left ) //    Move them from left up to the length of the num
        {
            // Shifting right by the total width makes the number start at the origin and grow
            // right instead of ending there.
            startingX = _width;

            for( int ii = 0; ii < maxDigits; ii++ )
            {
                for( int kk = 0; kk < 4; kk++ )
                {
                    _vertices[ii * 4 + kk].x += startingX;
                }
            }
        }
        else if( _alignment == Alignment.Center )   //  Move them half the width
        {
            // Rounding keeps the glyphs on whole pixel offsets.
            startingX = Mathf.Round( _width / 2 );

            for( int ii = 0; ii < maxDigits; ii++ )
            {
                for( int kk = 0; kk < 4; kk++ )
                {
                    _vertices[ii * 4 + kk].x += startingX;
                }
            }
        }

        if( _anchored != null )
        {
            Vector3 right = transform.right;
            Vector3 up = transform.up;

            // startingX is added so the anchor follows the shifted glyphs whatever the number's
            // own alignment is.
            float x = _anchoredOffset.x + startingX;
            float y = _anchoredOffset.y;

            switch( _anchoredAlignment )
            {
                case Alignment.Right:
                default:
                {
                    // Right places the anchored object at the number's origin plus offset; Center
                    // and Left subtract half or all of the current width.
                    _anchored.transform.position = transform.position + (right * x) + (up * y);
                }
                break;

                case Alignment.Center:
                {
                    _anchored.transform.position = transform.position + (right * (x - _width * 0.5f)) + (up * y);
                }
                break;

                case Alignment.Left:
                {
                    _anchored.transform.position = transform.position + (right * (x - _width)) + (up * y);
                }
                break;
            }
        }

        // Triangles are not reassigned here, so the vertex count must still match the one set in
        // Setup.
        _mesh.vertices = _vertices;
        _mesh.uv = _uvs;
        _mesh.RecalculateBounds();

    }

    protected void Update()
    {
        if( _valueDelegate != null )
        {
            // This runs every frame, but the mesh is only rebuilt when the value changes.
            _number = _valueDelegate();

            if( _updatedNumber != _number )
            {
                UpdateMesh();
                _updatedNumber = _number;
            }
        }
    }

    /// <summary>
    /// Despite its name, this returns the total drawn width from the last UpdateMesh.
    /// </summary>
    protected float    left
    {
        get { return _width; }
    }

    /// <summary>
    /// Cheesy hack to make reinitializing easier.
    /// </summary>
    protected void OnLevelWasLoaded()
    {
        // This runs Setup again after a level load, so the mesh-sharing check and the mesh are
        // redone for the new scene.
        Setup();
    }

    /// <summary>
    /// Alignments for SpriteNumber.  Alignment is relative to the passed in transform.
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Order matters because values are serialized as integers; Right is 0 and is the default.
        /// </summary>
        Right,
        Center,
        Left

    }
    
    /// <summary>
    /// Sub-class for individual numbers in the set.
    /// </summary>
    [Serializable]
    private class Number
    {
        public string    guid;
        public float    width;

        public Vector3[]    vertices;
        public Vector2[]    uvs;
    }
}
