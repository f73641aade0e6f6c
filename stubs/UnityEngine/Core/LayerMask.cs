// Stand-in for UnityEngine.LayerMask (Unity engine): layer names come from a table that the host
// fills with Engine.SetLayer, over Unity's built-in layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        internal static readonly string[] Names = new string[32];

        public int value;

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(Names, layerName);
        }

        internal static void ResetState()
        {
            System.Array.Clear(Names, 0, Names.Length);
            Names[0] = "Default";
            Names[1] = "TransparentFX";
            Names[2] = "Ignore Raycast";
            Names[4] = "Water";
            Names[5] = "UI";
        }
    }
}
