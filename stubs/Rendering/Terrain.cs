// Stand-in for Unity (not the engine): Terrain, a flat one when a scene holds it.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        // The first enabled terrain of the loaded scenes, else null.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (var terrain in Engine.FindAll<Terrain>())
                    if (terrain.enabled) return terrain;
                return null;
            }
        }

        // Height above the terrain's origin: flat.
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }
}
