/*
 * Holds the state for one category of map geometry, environment or open tiles: a MeshFilter, the
 * atlas used for it, and a dictionary of meshes keyed by map point.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;


namespace Belvevik.Kotr.View.WorldMap
{

    public class MeshGroup
    {

        public enum MeshGroupType
        {
            ENVIRONMENT = 0,
            OPEN_TILE
        }

        public MeshGroupType GroupType { get; protected set; }
        public Dictionary<MapPoint, Mesh> MeshDict { get; protected set; }
        public MeshFilter MeshFilterObj { get; protected set; }

        public static int GroupTypeCount
        {
            // Counts the enum's names at each call, so it is 2 now and follows any member added to
            // MeshGroupType.
            get { return Enum.GetNames(typeof(MeshGroupType)).Length; }
        }

        public static double TILES_PER_MESH_WIDTH = 30;

        public UIAtlas Atlas { get; protected set; }

        public MeshGroup(MeshFilter mesh, UIAtlas atlas, MeshGroupType type)
        {
            MeshFilterObj = mesh;
            MeshDict = new Dictionary<MapPoint, Mesh>();
            GroupType = type;
            Atlas = atlas;
        }

        /// <summary>
        /// Empties the per-point mesh dictionary; the filter's mesh is dropped only when asked and
        /// only if the dictionary exists, so a null dictionary leaves the filter untouched.
        /// </summary>
        public void Clear(bool clearMeshFilter = false)
        {
            //clear out all of the data and remove the keys.

            if (MeshDict != null)
            {
                MeshDict.Clear();

                if (clearMeshFilter && MeshFilterObj != null)
                    MeshFilterObj.mesh = null;
            }
        }
    }
}
