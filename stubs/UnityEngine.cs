// Stand-in for Unity, the engine that hosts the game: only what the plug-in calls.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }
}
