//USING LOCALIZATION 
using UnityEngine;
using UnityEngine.Localization;

namespace Core.Dialogues
{
    public class DialogueController : MonoBehaviour
    {
        private bool _isLinked;
        private bool _isWritting;

        private float _speed;
        private int _dialogueIndex;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {
   
        }
    }

    public class DialogueSo : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Init()
        {

        }
    }

    /// <summary>
    /// Speaker asset: a localized name and description, plus a portrait sprite, a theme color and
    /// two talk speeds limited to 1 to 10 in the inspector.
    /// </summary>
    [CreateAssetMenu(menuName = "Core/Dialogue/Speaker")]
    public class SpeakerSo : ScriptableObject
    {
        /// <summary>
        /// GetLocalizedString is called on each read, so the text follows the currently selected
        /// locale.
        /// </summary>
        public string Name => _name.GetLocalizedString();
        public string Description => _description.GetLocalizedString();
        public Sprite Graphic;
        public Color Theme;

        [Space]
        [SerializeField] private LocalizedString _name;
        [SerializeField] private LocalizedString _description;

        [Space]
        [Range(1, 10)] public float TalkSpeed;
        [Range(1, 10f)] public float FastTalkSpeed;

        /// <summary>
        /// Removes every literal {Color} token and returns the rest unchanged, so
        /// "{Color}Hi{Color}" becomes "Hi"; Theme is not applied here.
        /// </summary>
        public string Speak(string sentence)
        {
            var ignoreColor = sentence.Replace(@"{Color}", "");
            return ignoreColor;
        }
    }
}
