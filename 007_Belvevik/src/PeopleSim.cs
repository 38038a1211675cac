/*
 * Runs a crowd of sprite NPCs that walk between authored points and draws them all as one mesh,
 * where agent i owns vertices 4i to 4i+3. Start turns atlas sprites into per-animation frame quads
 * held in static caches shared by all instances. It adds mirrored west-facing animations when
 * flipEast is set, links points back to their predecessors, then builds the mesh with one Agent
 * per quad. Each Update spawns into free slots, moves every agent through fading in, walking,
 * waiting and fading out, and writes positions, frame UVs and alpha into cached arrays that are
 * then handed back to the mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Services;

/// <summary>
/// Class that manages all people sim npcs within a zone
/// </summary>
public class PeopleSim : MonoBehaviour
{
    /// <summary>
    /// Class that defines the possible target points npcs can go to.
    /// </summary>

    [Serializable]
    public class SimPoint
    {
        /// <summary>
        /// Agents at a Gathering point wait and then fade out rather than moving on. Walkway and
        /// PingPong points send them on to a linked point, and PingPong flips the agent's direction
        /// before it picks one.
        /// </summary>
        [Serializable]
        public enum Type
        {
            Gathering,
            Walkway,
            PingPong
        };

        public Type type;

        /// <summary>
        /// Centre of the point in authored units; GetMovePoint and GetSpawnPoint divide it by scale
        /// to get mesh-space coordinates.
        /// </summary>
        public Vector3 point;

        /// <summary>
        /// Radius in mesh-space units around the centre: walk targets are picked inside this disc,
        /// and Gathering spawns are placed on its rim.
        /// </summary>
        public float range;

        /// <summary>
        /// Filled by RecalcReversePoints with the index of a point whose nextTargetIndex leads
        /// here; used when an agent walks the chain backwards.
        /// </summary>
        [HideInInspector]
        public int prevTargetIndex;

        /// <summary>
        /// Index into _simPoints of the point that follows this one. Pointing a point at its own
        /// index marks an end of the chain, where SetNextWalkPoint turns back through
        /// prevTargetIndex.
        /// </summary>
        public int nextTargetIndex;

        /// <summary>
        /// Relative weight for FindSpawnPoint, not a probability: weights 1 and 3 give the two
        /// points a 25% and 75% share of spawns.
        /// </summary>
        public float spawnRatio;

        /// <summary>
        /// Probability in 0..1, rolled each time a walking agent reaches its target here, that the
        /// agent fades out.
        /// </summary>
        public float chanceToDie;

        /// <summary>
        /// Probability, rolled only if the agent did not fade out, that it waits 3 to 10 seconds on
        /// an idle animation before moving on.
        /// </summary>
        public float chanceToWait;
    }
    /// <summary>
    /// Geometry and texture coordinates of one sprite frame as a quad around the agent's position.
    /// The four corners run top-right, bottom-right, top-left, bottom-left, matching the triangle
    /// order used in CreatePlaneMeshes.
    /// </summary>
    [Serializable]
    public class QuadData
    {
        public string spriteName;

        public Vector3[] vertices = new Vector3[4];

        public Vector2[] uvs = new Vector2[4];

        public QuadData()
        {
        }
        /// <summary>
        /// Whatever the atlas stores, outer ends up in pixels and inner in normalised texture
        /// coordinates, so the quad takes outer's size and shows inner. With flip, U is swapped so
        /// the sprite is mirrored horizontally, and the horizontal padding shift changes sign to
        /// follow it.
        /// </summary>
        public void FillData(UIAtlas.Sprite sprite, UIAtlas atlas, bool flip = false)
        {
            Texture t = atlas.spriteMaterial.mainTexture;
            Rect outer;
            Rect inner;

            if (atlas.coordinates == UIAtlas.Coordinates.TexCoords)
            {
                inner = sprite.inner;
                outer = NGUIMath.ConvertToPixels(sprite.outer, t.width, t.height, true);
            }
            else
            {
                outer = sprite.outer;
                inner = NGUIMath.ConvertToTexCoords(sprite.inner, t.width, t.height);
            }

            Vector2 min = new Vector2(inner.xMin, inner.yMin);
            Vector2 max = new Vector2(inner.xMax, inner.yMax);
            uvs[0] = new Vector2(max.x, max.y);
            uvs[1] = new Vector2(max.x, min.y);
            uvs[2] = new Vector2(min.x, max.y);
            uvs[3] = new Vector2(min.x, min.y);

            if (flip)
            {
                uvs[0] = new Vector2(min.x, max.y);
                uvs[1] = new Vector2(min.x, min.y);
                uvs[2] = new Vector2(max.x, max.y);
                uvs[3] = new Vector2(max.x, min.y);
            }
            // Base quad: width outer.width centred on x = 0, from y = 0 up to outer.height.
            vertices[0] = new Vector3(outer.width * 0.5f, outer.height, 0f);
            vertices[1] = new Vector3(outer.width * 0.5f, 0f, 0f);
            vertices[2] = new Vector3(outer.width * -0.5f, outer.height, 0f);
            vertices[3] = new Vector3(outer.width * -0.5f, 0f, 0f);
            // Padding values are multiplied by the outer size, so they act as fractions of it. The
            // -1 term moves the quad down half its height: a 40 x 80 sprite with no padding ends
            // up spanning x -20..20 and y -40..40.
            for (int i = 0; i < vertices.Length; i++)
            {
                if (!flip)
                    vertices[i] = vertices[i] +
                        new Vector3((-sprite.paddingRight + sprite.paddingLeft) * outer.width * 0.5f,
                        ((-1 + sprite.paddingBottom - sprite.paddingTop) * 0.5f) * outer.height, 0);
                else
                    vertices[i] = vertices[i] +
                        new Vector3((-sprite.paddingRight + sprite.paddingLeft) * outer.width * -0.5f,
                        ((-1 + sprite.paddingBottom - sprite.paddingTop) * 0.5f) * outer.height, 0);
            }

        }

    }
    /// <summary>
    /// Orders frames by sprite name descending, since y is compared with x. UpdateVertices counts
    /// frames from the end, so playback still runs in ascending name order.
    /// </summary>
    public class QuadDataComparer : IComparer<QuadData>
    {
        public int Compare(QuadData x, QuadData y)
        {
            return y.spriteName.CompareTo(x.spriteName);
        }
    }
    /// <summary>
    /// definition of the data that will drive the animation for a given state, example: all of the assets needed for "Men die walking North Sprites" would be here
    /// </summary>
    [Serializable]
    public class SimAnimData
    {
        /// <summary>
        /// The first eight values are compass directions in the order GetDirection counts its
        /// 45-degree sectors anticlockwise from north. GetDirection casts the sector index straight
        /// to this enum, so their order and values must not change. Idle1 to Idle3 must stay
        /// consecutive for the random idle pick in GetAnimationData.
        /// </summary>
        [Serializable]
        public enum Type
        {
            North,
            NorthWest,
            West,
            SouthWest,
            South,
            SouthEast,
            East,
            NorthEast,
            Idle1,
            Idle2,
            Idle3,
        }
        /// <summary>
        /// Every atlas sprite whose name starts with this prefix becomes a frame; an empty prefix
        /// takes every sprite in the atlas.
        /// </summary>
        public string prefix;
        public Type type;
        /// <summary>
        /// Used by UpdateVertices together with the agent's speed to set how long one animation
        /// cycle lasts.
        /// </summary>
        public int FPS;
        /// <summary>
        /// Set in Start to the number of frames in spriteData.
        /// </summary>
        [HideInInspector]
        public int frameCount;
        /// <summary>
        /// Back reference set in Start; GetDirection and GetAnimationData reach the owning agent
        /// type's settings and animation list through it.
        /// </summary>
        [HideInInspector]
        [NonSerialized]
        public SimAgentData simAgentData;

        /// <summary>
        /// Cleared of any authored entries and then filled and sorted in Start from the atlas.
        /// </summary>
        public List<QuadData> spriteData = new List<QuadData>();

    }
    /// <summary>
    /// One kind of NPC. animData[0] serves both as the last-resort animation and as the entry
    /// agents are first given so their SimAgentData can be reached.
    /// </summary>
    [Serializable]
    public class SimAgentData
    {
        public string name;
        /// <summary>
        /// When true, GetDirection maps movement onto all eight compass animations; when false,
        /// onto four.
        /// </summary>
        public bool eightDirections;
        /// <summary>
        /// When true, Start adds West, NorthWest and SouthWest animations built from mirrored East,
        /// NorthEast and SouthEast frames. Four-direction agents then use North, West, South and
        /// East instead of the diagonals.
        /// </summary>
        public bool flipEast = true;
        public List<SimAnimData> animData = new List<SimAnimData>();
    }
    /// <summary>
    /// Simulation state for one quad; the agent at index i in _agents drives quad i of the mesh.
    /// </summary>
    private class Agent
    {
        public enum State
        {
            Disabled,
            FadingIn,
            FadingOut,
            Walking,
            Waiting
        }

        /// <summary>
        /// Position in mesh-space units; the sprite quad is drawn relative to it.
        /// </summary>
        public Vector3 position;

        public Vector3 target;

        /// <summary>
        /// Countdown in seconds, reduced only while the agent is not Disabled: it holds the fade
        /// length while fading and the wait length while Waiting.
        /// </summary>
        public float timer;

        /// <summary>
        /// Grows every frame for every agent; UpdateVertices wraps it into the current animation
        /// cycle, and random start values keep agents out of step.
        /// </summary>
        public float animTimer;

        /// <summary>
        /// Movement speed in mesh units per second, chosen between 10 and 25; the same range scales
        /// animation speed in UpdateVertices.
        /// </summary>
        public float speed;

        public State state;

        //Hack thay can be optimized by adding an index to each agent so we can retireve the instance...
        [NonSerialized]
        public SimPoint parent;

        /// <summary>
        /// The animation being played, and also the agent's route to its SimAgentData.
        /// </summary>
        [NonSerialized]
        public SimAnimData animData;

        public bool flipUV = false;

        //reversing the order of the points the agent travels through
        public bool reverseDirection = false;
    }
    private MeshFilter _meshFilter;

    private MeshRenderer _meshRenderer;

    //cach it and dont retireve it every frame
    public Material _material;
    /// <summary>
    /// The static sprite caches are keyed by name alone, so entries built from one instance's atlas
    /// are reused by all other instances.
    /// </summary>
    public UIAtlas _atlas;

    /// <summary>
    /// Start reparents this object under it.
    /// </summary>
    public Transform _holder;

    //max amount of people to show)
    public int _maxPeople;

    //currently active people

    public int _activePeople;

    /// <summary>
    /// One entry per quad, filled by CreatePlaneMeshes; its count matches _vertices.Length / 4,
    /// which Update loops over.
    /// </summary>
    [NonSerialized]
    private List<Agent> _agents = new List<Agent>();

    /// <summary>
    /// Sets reverseDirection for newly placed walking agents: a coin flip, always forward, or
    /// always backward along the point chain.
    /// </summary>
    [Serializable]
    public enum SpawnType
    {
        Randomly,
        Forward,
        Reverse
    }
    public SpawnType _spawnType = SpawnType.Randomly;
    //colors for the npcs, for variety
    public List<Color> _antColors;

    //points that define the area the sim is defined
    public List<SimPoint> _simPoints;

    /// <summary>
    /// Kinds of NPC; each agent picks one at random when created and again every time it spawns.
    /// </summary>
    public List<SimAgentData> _simAgentData;

    //spawn timer to time how often we should try to spawn new npcs
    float _spawnTimer;

    //we dont need to know if a mesh is static, because we do whole mesh render
    [NonSerialized]
    static Dictionary<string, QuadData> s_quadData = new Dictionary<string, QuadData>();
    /// <summary>
    /// Horizontally flipped counterparts of s_quadData, kept apart because both versions of a
    /// sprite can be in use at once.
    /// </summary>
    [NonSerialized]
    static Dictionary<string, QuadData> s_quadDataMirror = new Dictionary<string, QuadData>();
    /// <summary>
    /// Atlas sprites per animation prefix, shared by all instances. Start fills it once for every
    /// prefix in the scene, and GetPrefixSprites adds any prefix met later.
    /// </summary>
    [NonSerialized]
    static Dictionary<string, List<UIAtlas.Sprite>> s_prefixData = new Dictionary<string, List<UIAtlas.Sprite>>();

    //1 is completly visible, 0, all npcs will despawn eventually... this is to control the number of npcs actually spawned depending on province state
    public float _availablePercentage = 1.0f;
    /// <summary>
    /// Quad count, worked out on first read and then kept: the configured maximum times the LOD ant
    /// modifier, at least 3, or 0 when _maxPeople is not positive. For example 10 with a modifier
    /// of 0.2 truncates to 2 and is raised to 3. The mesh is sized from it, so later changes to
    /// _maxPeople or the modifier are not picked up.
    /// </summary>
    private int maxPeople
    {
        get
        {
            if (_cachedMaxPeople == -1)
            {
                if (_maxPeople > 0)
                {
                    _cachedMaxPeople = Mathf.Max((int)(_maxPeople * ClientSingleton.Instance.LOD.AntModifier), 3);
                }
                else
                {
                    _cachedMaxPeople = 0;
                }
            }
            return _cachedMaxPeople;
        }
    }

    private int _cachedMaxPeople = -1;

    /// <summary>
    /// How many agents may spawn in one Update when spawning is allowed: 5 for the first wave, then
    /// set to 1 for every later one.
    /// </summary>
    private int _spawnAmmount = 5;


    /// <summary>
    /// Set at the end of Start; Update does nothing until then.
    /// </summary>
    bool _ready;

    //cache these so we dont have to compute them every frame
    Vector3[] _vertices;
    /// <summary>
    /// _vertices, _colors and _uvs are working copies of the mesh arrays, edited per quad and
    /// reassigned to the mesh at the end of each Update.
    /// </summary>
    Color[] _colors;
    Vector2[] _uvs;

    //convert not good formula, meters to pixel
    static float scale = 0.002564103f;

    /// <summary>
    /// Size in mesh units of the placeholder quad used when the mesh is first built; UpdateVertices
    /// replaces it with each frame's sprite quad once an agent is active.
    /// </summary>
    static float width = 12.5f; // in meters of the total space we are rendering
    static float height = 22.5f;
    /// <summary>
    /// Agents are not changed at once. Update spawns while the active count is under
    /// _availablePercentage × maxPeople and makes arriving walkers fade out while it is over.
    /// </summary>
    public void SetAvailablePercentage(float percentage)
    {
        _availablePercentage = percentage;
    }

    public void SetSpawnType(SpawnType type)
    {
        _spawnType = type;
    }

    /// <summary>
    /// Replaces the spawn weight of the first and/or last point in _simPoints, which shifts where
    /// FindSpawnPoint places new agents.
    /// </summary>
    public void OverrideSpawnRatios(bool firstNode, float firstValue, bool lastNode, float lastValue)
    {
        if (firstNode)
        {
            _simPoints[0].spawnRatio = firstValue;
        }
        if (lastNode)
        {
            _simPoints[_simPoints.Count - 1].spawnRatio = lastValue;
        }
    }


    /// <summary>
    /// Position given to agents when they become Disabled. Their quad is not rewritten while
    /// Disabled, so it keeps its last vertices and faded-out colour.
    /// </summary>
    static Vector3 disabledPos = new Vector3(0f, 0f, 99999);


    /// <summary>
    /// Drops all agents and the cached MeshFilter and MeshRenderer references.
    /// </summary>
    public void PurgeAll()
    {
        _agents.Clear();
        _agents.TrimExcess();

        _meshFilter = null;
        _meshRenderer = null;
    }
    /// <summary>
    /// The order of steps matters. Sprite lists are cleared before being rebuilt, and the prefix
    /// cache must exist before frames are collected. Point back-links must be set before
    /// CreatePlaneMeshes sends agents walking, and _ready is set last so Update never sees a
    /// half-built sim.
    /// </summary>
    void Start()
    {

        _meshFilter = GetComponent<MeshFilter>();
        if (_meshFilter == null) _meshFilter = gameObject.AddComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();
        if (_meshRenderer == null) _meshRenderer = gameObject.AddComponent<MeshRenderer>();

        _meshRenderer.material = _material;

        foreach (SimAgentData simData in _simAgentData)
        {
            List<SimAnimData> removes = new List<SimAnimData>();
            foreach (SimAnimData data in simData.animData)
            {
                if (data.spriteData.Count > 0)
                {
                    // With flipEast set, authored west-facing animations are dropped when they hold
                    // sprites and are replaced below by mirrored copies of the east-facing ones. Sprite
                    // lists are then cleared because they are rebuilt from the atlas.
                    if (simData.flipEast && (data.type == SimAnimData.Type.West || data.type == SimAnimData.Type.NorthWest || data.type == SimAnimData.Type.SouthWest))
                    {
                        removes.Add(data);
                    }
                }
            }
            // Removed after the loop because a List cannot be changed while foreach is walking it.
            simData.animData.RemoveAll(x => removes.Contains(x));

            foreach (SimAnimData data in simData.animData)
            {
                data.spriteData.Clear();
            }
        }

        //load all spirte prefixes
        if (s_prefixData.Count == 0)
        {
            // Runs only while the shared prefix cache is still empty. It collects the prefixes of
            // every PeopleSim in the scene, dropping duplicates, and matches them against this
            // instance's atlas.
            PeopleSim[] sims = FindObjectsOfType(typeof(PeopleSim)) as PeopleSim[];
            List<string> prefixList = new List<string>();

            foreach (PeopleSim sim in sims)
            {
                foreach (SimAgentData data in sim._simAgentData)
                {
                    //load em
                    foreach (SimAnimData anim in data.animData)
                    {
                        if (!prefixList.Contains(anim.prefix))
                            prefixList.Add(anim.prefix);
                    }
                }
            }
            List<UIAtlas.Sprite> allSprites = _atlas.spriteList;
            //build the data structure that will point the animations to the sprites
            foreach (string prefix in prefixList)
            {
                //find sprites
                for (int i = 0; i < allSprites.Count; i++)
                {
                    UIAtlas.Sprite s = allSprites[i];
                    // A prefix with no matching sprite gets no entry here; GetPrefixSprites later
                    // stores an empty list for it.
                    if (string.IsNullOrEmpty(prefix) || s.name.StartsWith(prefix))
                    {
                        if (!s_prefixData.ContainsKey(prefix))
                        {
                            s_prefixData.Add(prefix, new List<UIAtlas.Sprite>());
                        }
                        s_prefixData[prefix].Add(s);
                    }
                }

            }
        }
        //load all the sprites
        foreach (SimAgentData simData in _simAgentData)
        {
            List<SimAnimData> mirrorAnims = new List<SimAnimData>();

            foreach (SimAnimData data in simData.animData)
            {
                //load em
                foreach (UIAtlas.Sprite sprite in GetPrefixSprites(data.prefix))
                {
                    // Each sprite's quad is built once and shared by every animation, agent type
                    // and instance that uses it.
                    QuadData quadData = null;

                    s_quadData.TryGetValue(sprite.name, out quadData);

                    if (quadData == null)
                    {
                        quadData = new QuadData();
                        quadData.spriteName = sprite.name;
                        quadData.FillData(sprite, _atlas);
                        s_quadData.Add(sprite.name, quadData);
                    }
                    data.spriteData.Add(quadData);
                }
                // Sorted descending by name; UpdateVertices reverses the frame index to match.
                data.spriteData.Sort(new QuadDataComparer());

                data.frameCount = data.spriteData.Count;
                data.simAgentData = simData;

                // Each east-facing animation gets a west-facing twin built from the same sprites
                // with flipped quads. The twins are gathered in mirrorAnims and appended once the
                // loop over animData is done.
                if (data.simAgentData.flipEast)
                {
                    if ((data.type == SimAnimData.Type.East || data.type == SimAnimData.Type.NorthEast || data.type == SimAnimData.Type.SouthEast))
                    {

                        SimAnimData mirrorData = new SimAnimData();
                        mirrorData.FPS = data.FPS;
                        mirrorData.prefix = data.prefix;
                        mirrorData.simAgentData = simData;
                        if (data.type == SimAnimData.Type.East)
                        {
                            mirrorData.type = SimAnimData.Type.West;
                        }
                        else if (data.type == SimAnimData.Type.NorthEast)
                        {
                            mirrorData.type = SimAnimData.Type.NorthWest;
                        }
                        else if (data.type == SimAnimData.Type.SouthEast)
                        {
                            mirrorData.type = SimAnimData.Type.SouthWest;
                        }
                        foreach (UIAtlas.Sprite sprite in GetPrefixSprites(data.prefix))
                        {
                            QuadData quadData = null;

                            s_quadDataMirror.TryGetValue(sprite.name, out quadData);

                            if (quadData == null)
                            {
                                quadData = new QuadData();
                                quadData.spriteName = sprite.name;
                                quadData.FillData(sprite, _atlas, true);

                                s_quadDataMirror.Add(sprite.name, quadData);


                            }

                            mirrorData.spriteData.Add(quadData);
                        }

                        mirrorData.spriteData.Sort(new QuadDataComparer());
                        mirrorData.frameCount = mirrorData.spriteData.Count;
                        mirrorAnims.Add(mirrorData);
                    }
                }
            }
            simData.animData.AddRange(mirrorAnims);
        }

        //calculate the nodes linked used to go back and forth in ping pong nodes
        RecalcReversePoints();

        // CreatePlaneMeshes also creates every Agent, so it relies on the point links set above
        // and on non-empty _simPoints, _simAgentData and _antColors.
        Mesh myMesh = CreatePlaneMeshes();
        transform.GetComponent<MeshFilter>().mesh = myMesh;
        transform.parent = _holder;

        _vertices = myMesh.vertices;
        _colors = myMesh.colors;
        _uvs = myMesh.uv;
        _ready = true;
    }
    /// <summary>
    /// For every point i whose nextTargetIndex j differs from i, sets point j's prevTargetIndex to
    /// i, so each forward link gains a backward one. Example: links 0→1, 1→2, 2→2 give point 1 a
    /// prev of 0 and point 2 a prev of 1, while point 0 keeps the value it already had. If two
    /// points lead to the same j, the later one wins; a nextTargetIndex outside the list throws.
    /// </summary>
    public void RecalcReversePoints()
    {
        int index = 0;
        foreach (SimPoint s in _simPoints)
        {
            if (s.nextTargetIndex != index)
            {
                _simPoints[s.nextTargetIndex].prevTargetIndex = index;
            }
            index++;
        }
    }

    /// <summary>
    /// Builds maxPeople quads and one Agent for each. Agents at a Gathering point start Waiting on
    /// an idle animation. Other agents, up to _availablePercentage × maxPeople of them, start
    /// walking at a random spot on the way to their first target, and the rest start Disabled and
    /// fully transparent. Gathering agents are not counted against that cap.
    /// </summary>
    Mesh CreatePlaneMeshes()
    {


        Mesh mesh = new Mesh();

        //simple rect, but will reuse the cached vertices and adjust it  per instance

        Vector3[] rectVertices = new Vector3[]
        {
        new Vector3(0.5f*width,height,0),
        new Vector3(0.5f*width,0,0),
        new Vector3(-0.5f*width,height,0),
        new Vector3(-0.5f*width,0,0)
        };

        Vector2[] rectUVs = new Vector2[]
        {
            new Vector2(1,1),
            new Vector2(1,0),
            new Vector2(0,1),
            new Vector2(0,0)
        };
        // Two triangles per quad sharing corners 1 and 2; quad i adds 4i, so quad 2 uses 8, 9, 10
        // and 10, 9, 11.
        int[] rectIndices = new int[]
        {
            0,1,2,
            2,1,3

        };

        Vector3[] vertices = new Vector3[rectVertices.Length * maxPeople];
        Color[] colors = new Color[rectVertices.Length * maxPeople];
        Vector2[] uv = new Vector2[rectUVs.Length * maxPeople];
        int[] indices = new int[rectIndices.Length * maxPeople];

        int activePeople = 0;
        for (int i = 0; i < maxPeople; i++)
        {
            //initial state
            Agent agent = new Agent();
            agent.parent = _simPoints[UnityEngine.Random.Range(0, _simPoints.Count)];

            // Set first only so GetAnimationData can reach a SimAgentData; it then picks an idle
            // animation from that same type.
            agent.animData = _simAgentData[UnityEngine.Random.Range(0, _simAgentData.Count)].animData[0];

            agent.animData = GetAnimationData(SimAnimData.Type.Idle1, agent);
            agent.position = GetMovePoint(agent.parent);

            Color color = _antColors[UnityEngine.Random.Range(0, _antColors.Count)];

            for (int j = 0; j < rectVertices.Length; j++)
            {
                vertices[i * rectVertices.Length + j] = rectVertices[j] + agent.position;
                uv[i * rectVertices.Length + j] = rectUVs[j];
                colors[i * rectVertices.Length + j] = color;
            }

            for (int j = 0; j < rectIndices.Length; j++)
            {
                indices[i * rectIndices.Length + j] = rectIndices[j] + i * rectVertices.Length;
            }
            // Random timers spread agents out: waiting Gathering agents stay 10 to 40 seconds
            // before fading out, and animations start at different points in their cycles.
            agent.timer = UnityEngine.Random.Range(10.0f, 40.0f);
            agent.animTimer = UnityEngine.Random.Range(10.0f, 40.0f);
            agent.target = agent.position;
            agent.state = Agent.State.Disabled;


            //exlude some ppl
            if (agent.parent.type == SimPoint.Type.Gathering)
            {
                agent.state = Agent.State.Waiting;
            }
            else if (activePeople < _availablePercentage * maxPeople)
            {
                // With maxPeople 10 and _availablePercentage 0.5, the first five non-Gathering
                // agents pass this check.
                activePeople++;

                //choose a direction randomly
                switch (_spawnType)
                {
                    case SpawnType.Randomly:
                        {
                            agent.reverseDirection = UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f;
                        }
                        break;
                    case SpawnType.Forward:
                        {
                            agent.reverseDirection = false;
                        }
                        break;
                    case SpawnType.Reverse:
                        {
                            agent.reverseDirection = true;
                        }
                        break;
                }

                SetNextWalkPoint(agent);

                Vector3 direction = agent.target - agent.position;
                float distance = direction.magnitude;

                // Moves the agent a random part of the way to its target so walkers are spread
                // along the routes instead of bunched at points.
                agent.position += direction.normalized * UnityEngine.Random.Range(0, distance);
                for (int j = 0; j < rectVertices.Length; j++)
                {
                    vertices[i * rectVertices.Length + j] = rectVertices[j] + agent.position;
                }
            }
            else
            {
                for (int j = 0; j < rectVertices.Length; j++)
                    colors[i * rectVertices.Length + j] = new Color(1, 1, 1, 0);
            }

            agent.speed = UnityEngine.Random.Range(10.0f, 25f);

            _agents.Add(agent);
        }

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.triangles = indices;
        mesh.RecalculateBounds();

        return mesh;
    }

    /// <summary>
    /// Non-Gathering points spawn anywhere inside their disc. For Gathering points, a random unit
    /// vector is flattened onto the XY plane and renormalised into a random direction, then scaled
    /// by range. The agent therefore appears on the rim and walks inward to a target inside.
    /// </summary>
    Vector3 GetSpawnPoint(SimPoint point)
    {
        if (point.type != SimPoint.Type.Gathering)
            return GetMovePoint(point);

        Vector3 randomWorldPosition = UnityEngine.Random.onUnitSphere;
        randomWorldPosition.z = 0;
        randomWorldPosition.Normalize();
        //resolve scale
        // point.range is in world units units, so we need to find out whats the scale to pixels that our char uses

        randomWorldPosition *= point.range; //convert unit scale to pixels
        randomWorldPosition += point.point / scale;
        return randomWorldPosition;
    }
    /// <summary>
    /// Uniformly random point inside the disc of radius range around the centre, with z always 0.
    /// </summary>
    Vector3 GetMovePoint(SimPoint point)
    {

        Vector2 RandomTarget = UnityEngine.Random.insideUnitCircle * point.range;
        return new Vector3(RandomTarget.x, RandomTarget.y, 0) + point.point / scale;
    }
    #region HELPERS
    /// <summary>
    /// Returns the cached sprites for a prefix; on a miss it builds the list from this instance's
    /// atlas and caches it, so later calls cost only a lookup.
    /// </summary>
    private List<UIAtlas.Sprite> GetPrefixSprites(string prefix)
    {
        List<UIAtlas.Sprite> sprites;
        if (!s_prefixData.TryGetValue(prefix, out sprites))
        {
            sprites = new List<UIAtlas.Sprite>();
            foreach (UIAtlas.Sprite s in _atlas.spriteList)
            {
                if (string.IsNullOrEmpty(prefix) || s.name.StartsWith(prefix))
                    sprites.Add(s);
            }
            s_prefixData.Add(prefix, sprites);
        }
        return sprites;
    }
    /// <summary>
    /// Each quad has four vertex colours starting at index × 4; all four are set so the sprite is
    /// tinted evenly.
    /// </summary>
    void SetColor(Color[] colors, int index, Color color)
    {
        for (int j = 0; j < 4; j++)
            colors[index * 4 + j] = color;
    }
    /// <summary>
    /// Keeps the quad's current RGB, read from its first vertex, and changes only alpha.
    /// </summary>
    void SetAlpha(Color[] colors, int index, float alpha)
    {
        Color color = colors[index * 4];
        color.a = alpha;
        for (int j = 0; j < 4; j++)
            colors[index * 4 + j] = color;
    }
    #endregion

    #region INTERNAL

    /// <summary>
    /// Weighted pick: a random number up to the total weight is compared with running sums. Weights
    /// 1, 3, 0 give a total of 4; a roll of 0.7 returns point 0, a roll of 2.5 returns point 1, and
    /// point 2 is never chosen by the loop. A roll equal to the total, or all weights being 0,
    /// falls through to the last point.
    /// </summary>
    SimPoint FindSpawnPoint()
    {
        float ratio = 0;
        foreach (SimPoint point in _simPoints)
        {
            ratio += point.spawnRatio;
        }
        float random = UnityEngine.Random.Range(0, ratio);

        ratio = 0;
        foreach (SimPoint point in _simPoints)
        {
            ratio += point.spawnRatio;
            if (random < ratio)
            {
                return point;
            }
        }

        return _simPoints[_simPoints.Count - 1];
    }
    /// <summary>
    /// Writes the agent's current frame into quad index: UVs come straight from the frame's
    /// QuadData, and vertices are its corner offsets added to the agent's position. The cycle
    /// length time shrinks as speed rises. At speed 17.5, InverseLerp gives 0.5 and the divisor
    /// factor is 1, so 8 frames at FPS 12 last 0.3 × 8 / 12 = 0.2 s; at speed 25 the factor is 1.5.
    /// </summary>
    void UpdateVertices(int index, Agent agent)
    {
        //we have the sprite data in the right format per state so I can reference the right uv offset
        //need to sync up the speed of the ant fps animation with the ant movement speed...
        float time = 0.3f * agent.animData.frameCount / (agent.animData.FPS * (0.5f + Mathf.InverseLerp(10f, 25, agent.speed)));

        // animTimer is wrapped into one cycle and scaled to a frame: with 8 frames, 0.05 s into a
        // 0.2 s cycle gives frame 2. Repeat stays below time, so the frame stays below frameCount.
        int frame = (int)(agent.animData.frameCount * (Mathf.Repeat(Mathf.Abs(agent.animTimer), time) / time));
        // Counts from the end because spriteData is sorted by name descending; frame 2 of 8
        // becomes index 5.
        frame = agent.animData.frameCount - frame - 1;

        QuadData data = agent.animData.spriteData[frame];

        for (int i = 0; i < 4; i++)
        {
            _uvs[index * 4 + i] = data.uvs[i];
            _vertices[index * 4 + i] = agent.position + data.vertices[i];
        }
    }
    /// <summary>
    /// Direction is taken from position to target. The cross product's z equals forward.x, so the
    /// angle runs anticlockwise from north: moving toward −x gives 90 and toward +x gives 270. With
    /// eight directions, +x gives 292.5 / 45 = 6, which is East. In four-direction mode the same
    /// 270 gives 6, which is East with flipEast and NorthEast without it.
    /// </summary>
    SimAnimData.Type GetDirection(Agent agent)
    {
        //figure out whats the direction vector
        Vector3 forward = (agent.target - agent.position).normalized;
        // Angle from +y, which is north, is 0 to 180. On the side where the cross product's z is
        // positive it is mirrored to 360 − angle. With 8 directions 22.5 is added on both sides to
        // centre the 45-degree sectors, and sector index 8 wraps back to 0 (North); the
        // four-direction groups below each take two whole sectors counted from north.
        float angle = Vector2.Angle(forward, new Vector3(0, 1, 0));
        Vector3 cross = Vector3.Cross(forward, new Vector3(0, 1, 0));
        if (cross.z > 0)
        {
            angle = 360 - angle;
        }
        if (agent.animData.simAgentData.eightDirections)
        {
            angle += 22.5f;
        }
        // Integer division by 45 gives sectors 0 to 7, and 8 only when the 22.5 offset pushes an
        // angle past 337.5.
        int difAngle = (int)angle / 45;

        //we dont	completely mirror if we want to have a separate animation for south west whch is the case in some ants

        //eight directions
        if (agent.animData.simAgentData.eightDirections)
        {
            //transform in right animation per direction
            if (difAngle == 8)
            {
                difAngle = 0;
            }

            return (SimAnimData.Type)difAngle;
        }
        else
        {
            if (agent.animData.simAgentData.flipEast)
            {

                if (difAngle >= 7 || difAngle < 1)
                {
                    return SimAnimData.Type.North;

                }
                else if (difAngle >= 1 && difAngle < 3)
                {
                    return SimAnimData.Type.West;
                }
                else if (difAngle >= 3 && difAngle < 5)
                {
                    return SimAnimData.Type.South;
                }
                else if (difAngle >= 5 && difAngle < 7)
                {
                    return SimAnimData.Type.East;
                }
            }
            else
            {
                // Without flipEast the four directions are the diagonals, each covering a
                // 90-degree quadrant: 0 to 90 is NorthWest, 90 to 180 SouthWest, 180 to 270
                // SouthEast and 270 to 360 NorthEast.
                if (difAngle == 1 || difAngle == 8 || difAngle == 0)
                {
                    return SimAnimData.Type.NorthWest;
                }
                else if (difAngle == 7 || difAngle == 6)
                {
                    return SimAnimData.Type.NorthEast;
                }
                else if (difAngle == 4 || difAngle == 5)
                {
                    return SimAnimData.Type.SouthEast;
                }
                else if (difAngle == 2 || difAngle == 3)
                {
                    return SimAnimData.Type.SouthWest;
                }
            }
        }


        return SimAnimData.Type.Idle1;
    }
    /// <summary>
    /// Looks the type up in the agent's own SimAgentData, so agent.animData must already be set. An
    /// idle request is first turned into Idle1, Idle2 or Idle3 at random; the int overload excludes
    /// its maximum, hence the + 1. When no entry has the type, the last idle entry in the list is
    /// returned, or else animData[0]. For example, a West request on [North, Idle2] returns Idle2.
    /// </summary>
    SimAnimData GetAnimationData(SimAnimData.Type type, Agent agent)
    {
        if (type == SimAnimData.Type.Idle1 ||
            type == SimAnimData.Type.Idle2 ||
            type == SimAnimData.Type.Idle3)
        {
            type = (SimAnimData.Type)UnityEngine.Random.Range((int)SimAnimData.Type.Idle1, (int)SimAnimData.Type.Idle3 + 1);
        }

        SimAnimData idleAnim = agent.animData.simAgentData.animData[0];
        bool hasIdleAnims = false;
        foreach (SimAnimData data in agent.animData.simAgentData.animData)
        {
            if (data.type == type)
            {
                return data;
            }
            else if (data.type == SimAnimData.Type.Idle1 ||
                data.type == SimAnimData.Type.Idle2 ||
                data.type == SimAnimData.Type.Idle3)
            {
                hasIdleAnims = true;
                idleAnim = data;
            }
        }

        if (hasIdleAnims)
        {
            return idleAnim;
        }
        return agent.animData.simAgentData.animData[0];
    }
    /// <summary>
    /// Moves parent to the next point and aims at a random spot inside it. An end point, whose
    /// nextTargetIndex is its own index, sends the agent back through prevTargetIndex, and a start
    /// point, whose prevTargetIndex is its own index, sends it forward; elsewhere reverseDirection
    /// decides. The end cases leave reverseDirection alone. With links 0→1→2 and 2→2, a forward
    /// walker reaching 2 steps back to 1 and then heads to 2 again, unless a PingPong flip changes
    /// its direction.
    /// </summary>
    void SetNextWalkPoint(Agent agent)
    {
        agent.state = Agent.State.Walking;

        //need to check wich direction we are traversing in previous time as well

        int index = _simPoints.IndexOf(agent.parent);

        if (agent.parent.nextTargetIndex == index)
        {
            agent.parent = _simPoints[agent.parent.prevTargetIndex];
        }
        else if (agent.parent.prevTargetIndex == index)
        {
            agent.parent = _simPoints[agent.parent.nextTargetIndex];
        }
        else
        {
            agent.parent = _simPoints[agent.reverseDirection ? agent.parent.prevTargetIndex : agent.parent.nextTargetIndex];
        }


        agent.target = GetMovePoint(agent.parent);

        // The animation is chosen only after the target changes, so it faces along the new leg.
        agent.animData = GetAnimationData(GetDirection(agent), agent);
    }
    #endregion

    /// <summary>
    /// Each frame decides how many agents may spawn and how large the surplus to remove is. It then
    /// visits each quad to spawn if allowed, advance its state and write it into the arrays, and
    /// finally hands the arrays back to the mesh. Both decisions use _activePeople from the
    /// previous frame, because the loop recounts it from zero.
    /// </summary>
    void Update()
    {
        if (!_ready)
        {
            return;
        }

        Mesh mesh = _meshFilter.mesh;

        int spawnAmmount = 0;
        // Spawns only when the timer has run out and fewer agents are active than the target; with
        // maxPeople 20 and _availablePercentage 0.5 the target is 10. Afterwards the timer is
        // mostly 0.1 to 0.2 s and one time in five 2 to 3 s, and every later wave is one agent.
        if (_spawnTimer <= 0 && (int)(_availablePercentage * maxPeople) > _activePeople)
        {
            spawnAmmount = _spawnAmmount;

            //make it continous by frame... sometimes spawn one
            if (UnityEngine.Random.Range(0f, 1f) < .8)
            {
                _spawnTimer = UnityEngine.Random.Range(.1f, .2f);
                _spawnAmmount = 1;
            }
            else
            {
                _spawnTimer = UnityEngine.Random.Range(2f, 3f);
                _spawnAmmount = 1;
            }
        }

        // Surplus of active agents over the target, never negative; walking agents that arrive
        // while it is above zero fade out, each reducing it by one.
        int killAmm = _activePeople - (int)(_availablePercentage * maxPeople);
        killAmm = Mathf.Max(killAmm, 0);

        _spawnTimer -= Time.deltaTime;

        _activePeople = 0;
        // _vertices.Length / 4 equals the number of agents created along with the mesh.
        for (int t = 0; t < _vertices.Length / 4; t++)
        {
            Agent agent = _agents[t];

            #region SPAWN

            // Fills a Disabled slot: the agent fades in over 0.5 s at a weighted spawn point and
            // heads for a spot inside the same point's disc, with a fresh agent type and colour.
            if (spawnAmmount > 0 && agent.state == Agent.State.Disabled)
            {
                agent.state = Agent.State.FadingIn;

                agent.parent = FindSpawnPoint();
                agent.position = GetSpawnPoint(agent.parent);
                agent.target = GetMovePoint(agent.parent);


                //decide what to do for initial walking
                switch (_spawnType)
                {


                    case SpawnType.Randomly:
                        {
                            agent.reverseDirection = UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f;
                        }
                        break;
                    case SpawnType.Forward:
                        {
                            agent.reverseDirection = false;
                        }
                        break;
                    case SpawnType.Reverse:
                        {
                            agent.reverseDirection = true;
                        }
                        break;
                }


                // animData[0] is set first because GetDirection and GetAnimationData both read the
                // agent type through it.
                agent.animData = _simAgentData[UnityEngine.Random.Range(0, _simAgentData.Count)].animData[0];

                agent.animData = GetAnimationData(GetDirection(agent), agent);

                agent.timer = 0.5f;

                SetColor(_colors, t, _antColors[UnityEngine.Random.Range(0, _antColors.Count)]);

                // The random colour's alpha is overwritten with 0 so the fade starts fully
                // transparent.
                SetAlpha(_colors, t, 0.0f);

                spawnAmmount--;
            }
            #endregion

            #region FADE
            //manage state of agent
            switch (agent.state)
            {
                //make some actions...
                case Agent.State.FadingIn:
                    {
                        //change alpha
                        SetAlpha(_colors, t, (0.5f - agent.timer) * 2);
                        // Alpha (0.5 − timer) × 2 rises from 0 to 1 as timer goes from 0.5 to 0,
                        // and then the agent starts walking. Non-Gathering spawns pick their next
                        // point at once, PingPong flipping direction first. Gathering spawns keep
                        // heading for the spot chosen at spawn, where arrival makes them wait.
                        if (agent.timer <= 0)
                        {
                            agent.state = Agent.State.Walking;

                            agent.timer = 50;
                            if (agent.parent.type != SimPoint.Type.Gathering)
                            {
                                //switch what direction it should follow
                                if (agent.parent.type == SimPoint.Type.PingPong)
                                {
                                    agent.reverseDirection = !agent.reverseDirection;
                                }

                                SetNextWalkPoint(agent);

                            }
                            agent.animData = GetAnimationData(GetDirection(agent), agent);
                        }
                        // Fading-in agents already drift toward their target.
                        agent.position += agent.speed * ((agent.target - agent.position).normalized) * Time.deltaTime;
                    }
                    break;
                //go to a target point...
                case Agent.State.Walking:
                    {
                        Vector3 dist = (agent.target - agent.position);
                        // Arrival means being within 1 mesh unit (squared distance under 1). The
                        // checks run in order: fade out on chanceToDie or while a surplus remains,
                        // then wait, which Gathering points always force, then move on.
                        if (dist.sqrMagnitude < 1)
                        {
                            //find whats the next action
                            #region To DIE
                            if (UnityEngine.Random.Range(0.0f, 1.0f) <= agent.parent.chanceToDie || killAmm > 0)
                            {
                                killAmm = Mathf.Max(killAmm -= 1, 0);
                                agent.state = Agent.State.FadingOut;
                                agent.timer = 0.5f;
                            }
                            #endregion

                            #region SOCIALIZE
                            else if (UnityEngine.Random.Range(0.0f, 1.0f) <= agent.parent.chanceToWait || agent.parent.type == SimPoint.Type.Gathering)
                            {
                                agent.state = Agent.State.Waiting;
                                agent.timer = UnityEngine.Random.Range(3f, 10f);
                                //do something: randomly turn, dance, observe, etc. Simple animation and randomness

                                agent.animData = GetAnimationData(SimAnimData.Type.Idle1, agent);

                            }
                            #endregion

                            #region NEXT NODE
                            else if (agent.parent.type != SimPoint.Type.Gathering)
                            {
                                //switch what direction it should follow
                                if (agent.parent.type == SimPoint.Type.PingPong)
                                {
                                    agent.reverseDirection = !agent.reverseDirection;
                                }

                                SetNextWalkPoint(agent);
                            }
                            #endregion

                        }
                        // Movement continues on the arrival frame too, toward whatever target is
                        // now set; Waiting and fading-out agents do not move.
                        agent.position += agent.speed * ((agent.target - agent.position).normalized) * Time.deltaTime;
                    }
                    break;
                //stay in a point and do something
                case Agent.State.Waiting:
                    {
                        // When the wait ends, Gathering agents fade out and all others continue
                        // along the chain.
                        if (agent.timer <= 0)
                        {

                            #region DIE
                            if (agent.parent.type == SimPoint.Type.Gathering)
                            {
                                agent.state = Agent.State.FadingOut;
                                agent.timer = 0.5f;
                            }
                            #endregion

                            #region GO TO NEXT NODE
                            else if (agent.parent.type != SimPoint.Type.Gathering)
                            {
                                //switch what direction it should follow
                                if (agent.parent.type == SimPoint.Type.PingPong)
                                {
                                    agent.reverseDirection = !agent.reverseDirection;
                                }

                                SetNextWalkPoint(agent);
                            }
                            #endregion
                        }
                    }
                    break;
                case Agent.State.FadingOut:
                    {
                        // Alpha timer × 2 falls from 1 to 0 over the 0.5 s set when the fade out
                        // began.
                        SetAlpha(_colors, t, (agent.timer) * 2);
                        if (agent.timer <= 0)
                        {
                            // Becoming Disabled frees the slot for the spawn step of a later
                            // frame.
                            agent.state = Agent.State.Disabled;
                            agent.position = disabledPos;

                        }
                    }
                    break;
            }
            #endregion

            //increment animation timer
            agent.animTimer += Time.deltaTime;
            #region UPDATE

            // Disabled agents are skipped for counting, drawing and timer reduction. All others
            // count toward _activePeople, get their quad rewritten and have timer reduced, which
            // is what ends fades and waits.
            switch (agent.state)
            {
                case Agent.State.Disabled:
                    {
                        continue;
                    }
                default:
                    {
                        _activePeople++;
                        UpdateVertices(t, agent);
                        agent.timer -= Time.deltaTime;
                    }
                    break;
            }
            #endregion
        }

        //update the mesh
        mesh.vertices = _vertices;
        // The edited copies must be assigned back, because the arrays read from a Unity mesh are
        // copies and changes to them do not reach it otherwise.
        mesh.uv = _uvs;
        mesh.colors = _colors;
    }
}
