// Stand-in for UnityEngine.Sprite (Unity engine): sprites are art, which is not here, so a sprite
// is a named placeholder. The public constructor is the host's handle for making one.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
