/*
 * Builds a horizontal row of icon nodes under targetRect, one for each entry in the game's base
 * data list. Each node gets that entry's sprite and background color. The nodes are kept in an
 * array so another component, such as the laboratory screen, can read them after CreateLaboNode
 * has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex.CalnoTor
{
    public class CreateBaseIcon : MonoBehaviour
    {
        [SerializeField] RectTransform targetRect;
        [SerializeField] GameObject createNodeObjet;
        private CreateLaboObjectNode[] createLaboObjectNodes;

        /// <summary>
        /// Node i is placed at local x = -250 + i * 100, so the third entry (i = 2) sits at x =
        /// -50, y = startPointY.
        /// </summary>
        private static readonly float CreatePositionX = -250f;
        private static readonly float CreateInterval = 100f;

        private BaseDataList baseDataList;

        [SerializeField] float startPointY = -16f;
        public float StartPointY => startPointY;

        public void CreateLaboNode()
        {
            // The list is fetched from GameData on the first call only; later calls reuse the
            // cached reference.
            if (baseDataList == null)
            {
                baseDataList = SingletonMonoBehaviour<GameData>.Instance.GameBaseDataList;
            }
         
            // Each call makes a fresh array, so CreateLaboObjectNodes only lists the nodes from
            // the latest call.
            createLaboObjectNodes = new CreateLaboObjectNode[baseDataList.baseData.Length];
            for (int i = 0; i < baseDataList.baseData.Length; i++)
            {
                GameObject obje = Instantiate(createNodeObjet, targetRect.transform);
                var pos = new Vector3(CreatePositionX + i * CreateInterval, startPointY, 0f);
                obje.transform.localPosition = pos;
                var createNode = obje.GetComponent<CreateLaboObjectNode>();
                createNode.MainSprite = baseDataList.baseData[i].mainSprite;
                createNode.BackColor = baseDataList.baseData[i].baseColor;
                createLaboObjectNodes[i] = createNode;
            }
        }

        /// <summary>
        /// This is null until CreateLaboNode has run.
        /// </summary>
        public CreateLaboObjectNode[] CreateLaboObjectNodes => createLaboObjectNodes;
    }
}
