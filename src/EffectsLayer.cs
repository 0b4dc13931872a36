/*
 * A MonoBehaviour that draws per-frame geometry from a MeshBuffer through the MeshFilter and
 * MeshRenderer on its own GameObject, adding either one when it is absent. Each layer registers
 * itself in a static list on Awake and leaves the list on OnDestroy, so Get can find a layer by
 * GameObject name and ClearAll can empty every layer. With AutoClear set, Update empties the
 * buffer; LateUpdate then uploads whatever was added and feeds the material a time value and four
 * random numbers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Random = System.Random;

[System.Serializable]
public class EffectsLayer : MonoBehaviour {

    //==============================================================================

    static public class Manager {

        static public Random random = new Random();
        static public List<EffectsLayer> list= new List<EffectsLayer>();

        /// <summary>
        /// Null layers and layers already in the list are ignored, so a repeated Add leaves only
        /// one entry.
        /// </summary>
        static public void Add( EffectsLayer layer ) {

            if ( layer == null ) {
                return;
            }

            if ( list.Contains( layer )) {
                return;
            }

            list.Add( layer );
        }

		static public void ClearAll() {
			foreach ( var layer in list ) {
				layer.Clear ();
			}
		}
    }

    //==============================================================================

    static EffectsLayer Get( string name ) {
        // Returns the first registered layer whose GameObject name matches, and throws
        // KeyNotFoundException when none does.
        foreach ( var layer in Manager.list ) {
            if ( layer.name == name ) {
                return layer;
            }
        }
        throw new KeyNotFoundException("No effects layer named '" + name + "'");
    }

    //==============================================================================
    //  the mesh object that we're using to draw particles on

    MeshRenderer meshrenderer_;

    public MeshRenderer meshrenderer {
        get {
            // The renderer is found or created on first use; a renderer created here has shadows
            // and light probes turned off.
            if ( meshrenderer_ == null ) {
                meshrenderer_ = GetComponent<MeshRenderer>();

                if ( meshrenderer_ == null ) {
                    meshrenderer_ = gameObject.AddComponent<MeshRenderer>();
                    meshrenderer_.receiveShadows = false;
                    meshrenderer_.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    meshrenderer_.useLightProbes = false;
                }
            }
            return meshrenderer_;
        }
    }

    //==============================================================================

    public Material material {
        // Renderer.material gives this renderer its own material instance, so SetValue and texture
        // changes affect this layer only.
        get { return meshrenderer == null ? null : meshrenderer.material; }
    }

    //==============================================================================
    //==============================================================================

    MeshFilter meshfilter;

    public MeshBuffer mesh = new MeshBuffer();
    public bool AutoClear = true;

    //==============================================================================

    public bool isGUI;
    public bool DrawWireframe;

    //==============================================================================

    [System.NonSerialized]
    bool Initialized;

    //==============================================================================

    public bool Visible { 
        get { return gameObject.activeInHierarchy; } 
        // Deactivating the GameObject also stops Update and LateUpdate from running for this
        // layer.
        set { gameObject.SetActive( value ); }
    }

    public float Z { 
        get { return transform.position.z; }
    }

    //==============================================================================

    public Texture texture {
        get {
            return material.mainTexture;
        }
        set {
            material.mainTexture = value;
        }
    }

    //==============================================================================
    //  MonoBehaviour

    void Awake() {
        Manager.Add( this );

        // Reading the property here forces the renderer lookup or creation during Awake.
        meshrenderer_ = meshrenderer;
        meshfilter = GetComponent<MeshFilter>();

        if ( meshfilter == null ) {
            meshfilter = gameObject.AddComponent<MeshFilter>();
        }
    }

    void OnDestroy() {
        Manager.list.Remove( this );
    }

    public void Clear() {
        mesh.Clear();
    }

    public void SetValue( string name, float value ) {
        material.SetFloat( name, value );
    }

    public void SetValue( string name, Vector4 value ) {
        material.SetVector( name, value );
    }

    void Update() {
        if ( AutoClear ) {
            Clear ();
        }
    }

    void LateUpdate() {

        // The mesh is uploaded even while the layer is hidden; only the shader values below are
        // skipped.
        mesh.UpdateMesh();
        meshfilter.mesh = mesh.mesh;

        if ( Visible == false ) {
            return;
        }

        if ( Initialized == false || Application.isEditor ) {
            Initialized = true;
        }

		SetValue ( "_GameTime", Game.timeElapsed );
        // Four fresh values in [0, 1) are drawn each frame from the shared Random in Manager, one
        // for each vector component.
        SetValue( "_Random", new Vector4( (float) Manager.random.NextDouble(), (float) Manager.random.NextDouble(), (float) Manager.random.NextDouble(), (float) Manager.random.NextDouble() ) );

        // Copies the layer's world z into element 14 of the buffer's transform.
        mesh.transform[14] = Z;
    }
}
