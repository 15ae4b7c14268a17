// Stand-in for Unity's engine (UnityEngine): placeholder until the engine types land.
namespace UnityEngine { }
