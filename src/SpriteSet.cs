using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Container class for sprites used by SpriteNumber.
/// </summary>
public class SpriteSet : ScriptableObject
{
    public int                shapeHint;

    public List<Sprite>        sprites = new List<Sprite>();

    public Texture2D        spriteSheet;

    public int                padding = 4;

    public int                maxSize = 1024;

    /// <summary>
    /// Indicates whether to shrink-wrap PNG sources.  In general you probably
    /// want this, but there is no way to bypass it for programmatically
    /// generated images, so a flag is available.
    /// </summary>
    public bool                shrinkWrapInput = true;

    public Material            translucentMaterial;

    public Material            opaqueMaterial;

    /// <summary>
    /// Sprite Sub-class for containing information about individual
    /// sprites in the set.
    /// </summary>
    [Serializable]
    public class Sprite
    {
        public Rect            source;

        public string         id = string.Empty;

        public string        guid;

        public Vector2        sourcePixelSize;

        public Vector2        pixelSize;

        public Vector2        padding;

        public MeshData        opaqueMeshData;

        public MeshData        translucentMeshData;

        public Mesh            opaqueMesh;

        public Mesh            translucentMesh;
    }

    public Sprite FindByGUID( string __guid )
    {
        // This returns the first match, or null when no sprite has the GUID.
        return sprites.Find( spr =>
        {
            return spr.guid == __guid;
        } );
    }

    public Sprite FindByID( string __id )
    {
        //  Doesn't just use Find in case of Dupes
        for( int ii = 0; ii < sprites.Count; ii++ )
        {
            if( sprites[ii].id == __id )
            {
                return sprites[ii];
            }
        }

        return null;
    }
}
