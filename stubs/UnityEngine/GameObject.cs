// Stand-in for the Unity engine (not the engine): a named object that its components are added to.
namespace UnityEngine
{
    public class GameObject : Object
    {
        public string name;

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            live.Add(component);
            return component;
        }
    }
}
