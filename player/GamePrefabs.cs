// The UI prefabs of the game as their prefab files would hold them (no prefab files ship with the
// scripts): the objects, their components and the inspector values. A prefab path not given here
// loads as a blank placeholder.
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string WarningInfo = "ResourcesAB/CommonUINew/UIWarningInfo";
        public const string DoubleButtonInfo = "ResourcesAB/CommonUINew/DoubleButtonInfo";

        public static void Register()
        {
            // The one-button dialog: the text under "Info", the button caption under
            // "DecisionButton/Label" (UIWarningInfo finds both by name).
            Resources.AddPrefab(WarningInfo, root =>
            {
                UIWarningInfo dialog = root.AddComponent<UIWarningInfo>();
                Child(root, "Info").AddComponent<UILabel>();
                Child(Button(root, "DecisionButton", dialog, "OnClicked").gameObject, "Label").AddComponent<UILabel>();
            });

            // The two-button dialog: the text and the caption of the choice.
            Resources.AddPrefab(DoubleButtonInfo, root =>
            {
                Message2ButtonManager dialog = root.AddComponent<Message2ButtonManager>();
                dialog.Message = Child(root, "Message").AddComponent<UILabel>();
                dialog.Type = Child(Button(root, "OKButton", dialog, "OnClickOK").gameObject, "Label").AddComponent<UILabel>();
                Button(root, "CancelButton", dialog, "OnClickCancel");
            });

            RegisterGrowth();
            RegisterSocial();
            RegisterDrama();
            RegisterTutorial();
            RegisterAvatarParts();
            RegisterMenus();
            RegisterTown();
            RegisterTownPlaces();
            RegisterBattle();
            RegisterSkills();
            RegisterDaily();
            RegisterMissions();
            RegisterBag();
            RegisterRootUtil();
            RegisterBossBar();
        }

        /// <summary>
        /// A named child that a tap clicks, as a button's prefab holds it: its collider, its
        /// UIButton and, where given, the handler its onClick calls (with the handler's parameters).
        /// </summary>
        internal static UIButton Button(GameObject parent, string name, MonoBehaviour target = null, string handler = null, params object[] parameters)
        {
            return Tappable(Child(parent, name), target, handler, parameters);
        }

        /// <summary>The object made a button a tap reaches, as <see cref="Button"/> makes a child one.</summary>
        internal static UIButton Tappable(GameObject go, MonoBehaviour target = null, string handler = null, params object[] parameters)
        {
            go.AddComponent<BoxCollider>();
            UIButton button = go.AddComponent<UIButton>();
            if (target != null)
            {
                EventDelegate del = new EventDelegate(target, handler);
                del.parameters = System.Array.ConvertAll(parameters, value => new EventDelegate.Parameter(value));
                button.onClick.Add(del);
            }
            return button;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>The label's fixed caption, a key the label shows localized (UILabelLocalize).</summary>
        private static UILabel Caption(UILabel label, string key)
        {
            label.gameObject.AddComponent<UILabelLocalize>().KeyForEditor = key;
            return label;
        }
    }
}
