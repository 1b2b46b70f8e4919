// Stand-in for the Unity engine (not the engine): the HTTP verb names.
namespace UnityEngine.Networking
{
    public static class UnityWebRequest
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
    }
}
