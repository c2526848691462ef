/*
 * Builds a gate that blocks passage through an opening. In Awake it can move itself onto the
 * terrain surface, then builds a hidden child with a box collider and a carving NavMeshObstacle,
 * plus plank cubes unless a visual object is assigned, and starts open. Close and Open turn that
 * child and the optional visual on or off, so players and agents are blocked only while closed.
 * The blocking height is scaled up so that a very small parent still gets a tall enough barrier.
 */
using UnityEngine;
using UnityEngine.AI;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// Wooden wall that seals the encounter's entrance while closed.
    /// </summary>
    public sealed class EncounterGate : MonoBehaviour
    {
        /// <summary>
        /// Width and visible height of the opening, in the gate's local units.
        /// </summary>
        [SerializeField] Vector2 openingSize = new Vector2(7.5f, 8f);
        [SerializeField, Min(0.1f)] float thickness = 0.5f;
        /// <summary>
        /// Measured in world units; GetBlockingHeight converts it to local units.
        /// </summary>
        [SerializeField, Min(0f)] float minimumBlockingHeight = 8f;
        [SerializeField] Material woodMaterial;
        [SerializeField] GameObject gateVisual;
        [SerializeField] bool snapToTerrain;

        GameObject gate;

        void Awake()
        {
            if (snapToTerrain && Terrain.activeTerrain != null)
            {
                Vector3 gatePosition = transform.position;
                // SampleHeight is relative to the terrain object, so the terrain's own y is added
                // back.
                gatePosition.y = Terrain.activeTerrain.SampleHeight(gatePosition) + Terrain.activeTerrain.transform.position.y;
                transform.position = gatePosition;
            }
            BuildGate();
            // The gate starts open; Close has to be called to seal it.
            Open();
        }

        public void Close()
        {
            if (gate != null)
                gate.SetActive(true);
            if (gateVisual != null)
                gateVisual.SetActive(true);
        }

        public void Open()
        {
            if (gate != null)
                gate.SetActive(false);
            if (gateVisual != null)
                gateVisual.SetActive(false);
        }

        // One collider/carving region regardless of visual height.
        void BuildGate()
        {
            gate = new GameObject("Wooden Gate");
            gate.transform.SetParent(transform, false);

            float height = GetBlockingHeight();
            var collider = gate.AddComponent<BoxCollider>();
            // The box is raised by half its height so that its bottom sits at the gate's origin.
            collider.center = new Vector3(0f, height * 0.5f, 0f); // base is on the ground
            collider.size = new Vector3(openingSize.x, height, thickness);

            var obstacle = gate.AddComponent<NavMeshObstacle>();
            obstacle.shape = NavMeshObstacleShape.Box;
            obstacle.center = collider.center;
            obstacle.size = collider.size;
            // While the gate object is active, carving cuts the NavMesh so agents path around it;
            // deactivating it removes the cut.
            obstacle.carving = true;

            // An assigned visual replaces the planks, but the collider and obstacle above are
            // still built.
            if (gateVisual != null)
                return;

            // Seven planks split the width: 7.5 units gives planks about 1.07 wide, centred from
            // -3.21 to 3.21, each shrunk to 96% to leave gaps.
            float plankWidth = openingSize.x / 7f;
            for (int plank = 0; plank < 7; plank++)
            {
                float x = -openingSize.x * 0.5f + plankWidth * (plank + 0.5f);
                AddBeam("Plank " + (plank + 1), new Vector3(x, openingSize.y * 0.5f, 0f), new Vector3(plankWidth * 0.96f, openingSize.y, thickness * 0.65f));
            }
            AddBeam("Lower Brace", new Vector3(0f, openingSize.y * 0.25f, -thickness * 0.3f), new Vector3(openingSize.x, openingSize.y * 0.08f, thickness * 0.35f));
            AddBeam("Upper Brace", new Vector3(0f, openingSize.y * 0.75f, -thickness * 0.3f), new Vector3(openingSize.x, openingSize.y * 0.08f, thickness * 0.35f));
        }

        // Compensate for the encounter's very small scale with a tall local box.
        float GetBlockingHeight()
        {
            // The clamp avoids dividing by zero. At a y scale of 0.1, 8 world units become 80
            // local units.
            float parentScale = Mathf.Max(0.001f, Mathf.Abs(transform.lossyScale.y));
            return Mathf.Max(openingSize.y, minimumBlockingHeight / parentScale);
        }

        void AddBeam(string beamName, Vector3 position, Vector3 size)
        {
            var beam = GameObject.CreatePrimitive(PrimitiveType.Cube);
            beam.name = beamName;
            beam.transform.SetParent(gate.transform, false);
            beam.transform.localPosition = position;
            beam.transform.localScale = size;
            // Each cube's own collider is removed, so only the gate's single BoxCollider blocks.
            Destroy(beam.GetComponent<Collider>());
            if (woodMaterial != null) beam.GetComponent<MeshRenderer>().sharedMaterial = woodMaterial;
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            // The gizmo uses the gate's local space, so the wire box matches the collider's size
            // and position.
            Gizmos.matrix = transform.localToWorldMatrix;
            float height = GetBlockingHeight();
            Gizmos.DrawWireCube(new Vector3(0f, height * 0.5f, 0f), new Vector3(openingSize.x, height, thickness));
        }
    }
}
