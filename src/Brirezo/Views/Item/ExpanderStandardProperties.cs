/*
 * Exposes fifteen expander stats as string properties, each backed by one UI Text assigned in the
 * inspector. A setter writes its string to the Text unchanged and the getter reads it back, so the
 * Text is the only storage. Any sign, padding or number format has to be in the string passed in.
 */
using UnityEngine;

namespace Brirezo.Views.Item
{
    public class ExpanderStandardProperties : MonoBehaviour
    {
        /// <summary>
        /// The first seven fields cover the same combat stats as EquipmentStandardProperties, but
        /// as text rather than numbers.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _attack;

        [SerializeField]
        private UnityEngine.UI.Text _defence;

        [SerializeField]
        private UnityEngine.UI.Text _mattack;

        [SerializeField]
        private UnityEngine.UI.Text _mdefence;

        [SerializeField]
        private UnityEngine.UI.Text _accuracy;

        [SerializeField]
        private UnityEngine.UI.Text _evasion;

        [SerializeField]
        private UnityEngine.UI.Text _critical;

        /// <summary>
        /// _hp through _luk are the attribute stats; they share names with the second key list in
        /// ExpanderDetailPanel.SetProperties, except that the health key there is max_hp.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _hp;

        [SerializeField]
        private UnityEngine.UI.Text _str;

        [SerializeField]
        private UnityEngine.UI.Text _inte;

        [SerializeField]
        private UnityEngine.UI.Text _vit;

        [SerializeField]
        private UnityEngine.UI.Text _dex;

        [SerializeField]
        private UnityEngine.UI.Text _agi;

        [SerializeField]
        private UnityEngine.UI.Text _pie;

        [SerializeField]
        private UnityEngine.UI.Text _luk;

        /// <summary>
        /// Calling ToString on a string returns the same text, so the getter yields whatever was
        /// last written or set on the Text in the scene.
        /// </summary>
        public string attack
        {
            get
            {
                return _attack.text.ToString();
            }
            set
            {
                _attack.text = value;
            }
        }
        public string defence
        {
            get
            {
                return _defence.text.ToString();
            }
            set
            {
                _defence.text = value;
            }
        }
        public string mattack
        {
            get
            {
                return _mattack.text.ToString();
            }
            set
            {
                _mattack.text = value;
            }
        }
        public string mdefence
        {
            get
            {
                return _mdefence.text.ToString();
            }
            set
            {
                _mdefence.text = value;
            }
        }
        public string accuracy
        {
            get
            {
                return _accuracy.text.ToString();
            }
            set
            {
                _accuracy.text = value;
            }
        }
        public string evasion
        {
            get
            {
                return _evasion.text.ToString();
            }
            set
            {
                _evasion.text = value;
            }
        }
        public string critical
        {
            get
            {
                return _critical.text.ToString();
            }
            set
            {
                _critical.text = value;
            }
        }

        /// <summary>
        /// Named hp here while the record key is max_hp, so this one does not match its key by
        /// name.
        /// </summary>
        public string hp
        {
            get
            {
                return _hp.text.ToString();
            }
            set
            {
                _hp.text = value;
            }
        }
        /// <summary>
        /// str, inte, vit, dex, agi, pie and luk keep the record spelling, so each matches its key
        /// directly.
        /// </summary>
        public string str
        {
            get
            {
                return _str.text.ToString();
            }
            set
            {
                _str.text = value;
            }
        }
        public string inte
        {
            get
            {
                return _inte.text.ToString();
            }
            set
            {
                _inte.text = value;
            }
        }
        public string vit
        {
            get
            {
                return _vit.text.ToString();
            }
            set
            {
                _vit.text = value;
            }
        }
        public string dex
        {
            get
            {
                return _dex.text.ToString();
            }
            set
            {
                _dex.text = value;
            }
        }
        public string agi
        {
            get
            {
                return _agi.text.ToString();
            }
            set
            {
                _agi.text = value;
            }
        }
        public string pie
        {
            get
            {
                return _pie.text.ToString();
            }
            set
            {
                _pie.text = value;
            }
        }
        public string luk
        {
            get
            {
                return _luk.text.ToString();
            }
            set
            {
                _luk.text = value;
            }
        }
    }
}
