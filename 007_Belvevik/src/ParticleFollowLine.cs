/*
 * Lays legacy ParticleEmitter particles along a graph of SimPoints, spaced distanceBetweenPoints
 * apart. Split points branch to two targets, Hidden segments take up slots without showing
 * particles, and End points stop a path. Start runs GetPositionsOnLine(0) once to fill
 * maxParticlesNeeded and then spawns the effect. Every spawnRate fixed steps, EmitParticles emits
 * particles and moves each new one onto the next queued position. Positions are produced slot by
 * slot, and each call returns one point per branch for a given slot index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleFollowLine : MonoBehaviour
{
    private class IterationData
    {
        /// <summary>
        /// One walk to run: its starting point, whether to take the Split's second target first,
        /// and the number of slots already used before it.
        /// </summary>
        public SimPoint point;
        public bool splitEnabled;
        public int startParticleIndex;
    }

    [System.Serializable]
    public class SimPoint
    {
        [System.Serializable]
        public enum Type
        {
            Normal,
            Split,
            End,
            Hidden,
        }

        public Type type;
        public Vector3 point;
        /// <summary>
        /// Indices into _simPoints; nextTargetIndex2 is used only by Split points, for their second
        /// branch.
        /// </summary>
        public int nextTargetIndex;
        public int nextTargetIndex2;
        [HideInInspector]
        public int prevTargetIndex;
    }

    public int numParticles;
    private ParticleEmitter emitter;
    [SerializeField]
    private GameObject _particleEffect;
    public List<SimPoint> _simPoints;
	public int maxParticlesNeeded;
	private int test;

    /// <summary>
    /// goodScale in GetPositionsOnLine is lossyScale.x divided by this, so a lossyScale of twice
    /// this value doubles every point's offset.
    /// </summary>
    public float scale = 0.00194742f; // if it works as intended this will go down...
    public float distanceBetweenPoints = 0.5f;

    /// <summary>
    /// Queue of positions from GetPositionsOnLine, consumed from the end.
    /// </summary>
    private List<Vector3> remaining = new List<Vector3>();

    public int spawnRate = 5;

    /// <summary>
    /// Calculates how many points are available within a line's lenght by simulating the needed positions 
    /// on the line and return the corresponding List of Points
    /// </summary>
    /// <param name="iteration"></param>
    /// <returns></returns>
    List<Vector3> GetPositionsOnLine(int iteration)
    {
        // Returns one world position per reachable branch for slot index iteration. Each walk adds
        // segment slot counts, ceil(length / distanceBetweenPoints), until the total passes
        // iteration, then places the point that many spacings into the segment. For example,
        // segments of 1.2 and 1.0 at spacing 0.5 give 3 and 2 slots; iteration 4 lands in the
        // second segment at offset 4 - 3 = 1, so 0.5 along it.
        float goodScale = transform.lossyScale.x / scale;

        List<IterationData> stack = new List<IterationData>();
        stack.Add(new IterationData { point = _simPoints[0] });
        // split is the same list as stack, and the for loop rereads its Count, so walks added for
        // newly met Split points run in the same call.
        List<IterationData> split = stack;

        List<Vector3> result = new List<Vector3>();

        // Only slot 0 recounts maxParticlesNeeded, as the slot total over every outgoing segment
        // of each non-End point, counting both segments of a Split.
        if(iteration == 0)
        {
        	maxParticlesNeeded = 0;
        	foreach(SimPoint point in _simPoints)
        	{
        		if(point.type == SimPoint.Type.Normal || point.type == SimPoint.Type.Hidden || point.type == SimPoint.Type.Split)
        		{
					float currentDistance = Vector3.Distance(_simPoints[point.nextTargetIndex].point * goodScale, point.point * goodScale);
					int particleCount = Mathf.CeilToInt(currentDistance / distanceBetweenPoints);
					maxParticlesNeeded += particleCount;

					if(point.type == SimPoint.Type.Split)
                	{
						currentDistance = Vector3.Distance(_simPoints[point.nextTargetIndex2].point * goodScale, point.point * goodScale);
						particleCount = Mathf.CeilToInt(currentDistance / distanceBetweenPoints);
						maxParticlesNeeded += particleCount;
					}
				}
			}
		}

        for (int i = 0; i < split.Count; ++i)
        {
            IterationData data = split[i];
            SimPoint pt = data.point;

            int sum = data.startParticleIndex;
            int rescueCounter = 0;
            bool end = false;

            if (data.point.type == SimPoint.Type.End)
                continue;

            while (!end)
            {
                if (pt.type == SimPoint.Type.Normal || pt.type == SimPoint.Type.Hidden || pt.type == SimPoint.Type.Split)
                {
                    // A split walk takes the second target only at its starting Split; after that
                    // it follows nextTargetIndex like any other walk.
                    int target = data.splitEnabled && pt == data.point && pt.type == SimPoint.Type.Split ? pt.nextTargetIndex2 : pt.nextTargetIndex;
                    float currentDistance = Vector3.Distance(_simPoints[target].point * goodScale, pt.point * goodScale);
                    int particleCount = Mathf.CeilToInt(currentDistance / distanceBetweenPoints);

                    // Evaluates whether the point is encountering a new split in it's route (the split needs itself to know about both its paths)
                    if (pt.type == SimPoint.Type.Split && split.Find(obj => obj.point == pt && obj.splitEnabled) == null)
                    {
                        // The new walk starts counting from the slots used before the split, so
                        // both branches share slot numbers from there on.
                        split.Add(new IterationData { point = pt, startParticleIndex = sum, splitEnabled = true });
                    }

                    sum += particleCount;

                    // The slot falls in this segment; Hidden segments still use up slots but add
                    // no position.
                    if (iteration < sum)
                    {
                        if (pt.type != SimPoint.Type.Hidden)
                        {
                            Vector3 dir = ((_simPoints[target].point * goodScale) - (pt.point * goodScale)).normalized;
                            result.Add(transform.position + pt.point * goodScale + (dir * distanceBetweenPoints * (iteration - sum + particleCount)));
                        }
                        break;
                    }

                    pt = _simPoints[target];
                }
                else
                {
                    end = true;
                    break;
                }

                rescueCounter++;
                // Stops a walk after more steps than there are points, which ends a walk around a
                // cyclic graph.
                if (rescueCounter > _simPoints.Count)
                {
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Treats a particle as newly emitted while its energy is within one step of startEnergy, then
    /// gives it the next queued position. When the queue runs dry it asks for the next slot;
    /// otherSum is local, so each call starts again at slot 0.
    /// </summary>
    private void EmitParticles()
    {
    	// Caps the emit count at the slot total counted in Start.
    	numParticles = Mathf.Clamp(numParticles, 0, maxParticlesNeeded);
        emitter.Emit(numParticles);
        Particle[] particles = emitter.particles;
        int otherSum = 0;
        for (int i = 0; i < particles.Length; ++i)
        {
            // Time.deltaTime read during FixedUpdate is the fixed step length.
            if (particles[i].energy > particles[i].startEnergy - (Time.deltaTime * 1f)) // 1f is the particles initial energy
            {
                // iteration has to reset when the points are redone etc
                if (remaining.Count == 0)
                {
                    remaining.AddRange(GetPositionsOnLine(otherSum++));
                }

                if (remaining.Count > 0)
                {
                    Vector3 remainingPos = remaining[remaining.Count - 1];
                    remainingPos.z = transform.position.z;
                    remaining.RemoveAt(remaining.Count - 1);
                    particles[i].position = remainingPos;
                    // Lowering energy by two steps takes the particle out of the newly-emitted
                    // test on later calls.
                    particles[i].energy = particles[i].energy - Time.deltaTime * 2f;
                    particles[i].size = particles[i].size;
                }
                else
                {
                    // With no position left for this particle, it is shrunk to nothing.
                    particles[i].size = 0f;
                }
            }
        }
        emitter.particles = particles;
    }

    public void ClearParticles()
    {
        // emitter is set only by SpawnEffect in Start, so a call before that does nothing.
        if (emitter != null)
        {
            Particle[] particles = emitter.particles;
            emitter.ClearParticles();
        }
    }

    private void SpawnEffect()
    {
        // Instantiates the effect as a child at zero local offset and unit scale, and keeps its
        // ParticleEmitter for EmitParticles.
        GameObject go = Instantiate(_particleEffect, transform.position, transform.rotation) as GameObject;
        go.transform.parent = gameObject.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        emitter = go.GetComponent<ParticleEmitter>();
    }

    void Start()
    {
        // Run only to set maxParticlesNeeded; the returned positions are dropped.
        GetPositionsOnLine(0);
        SpawnEffect();
    }

    void FixedUpdate()
    {
        // Counts fixed steps modulo spawnRate, with a floor of 1. For example, spawnRate 5 emits
        // on every fifth step, and 0 or less emits on every step.
        test = (test + 1) % Mathf.Max(1, spawnRate);
        if (test == 0 && numParticles > 0)
        {
            EmitParticles();
        }
    }
}
