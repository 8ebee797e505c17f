/*
 * Exposes the seven standard equipment stats as int properties, each backed by its own
 * NumericText. Reading or writing a property goes straight to that component's number, so the
 * component holds the displayed value and this class adds no state or conversion.
 * EquipmentDetailPanel.SetStandardProperties writes all seven from a record.
 */
using UnityEngine;
using Brirezo.Components.UI;

namespace Brirezo.Views.Item
{
    public class EquipmentStandardProperties : MonoBehaviour
    {
        /// <summary>
        /// All seven references are assigned in the inspector; an unassigned one fails as soon as
        /// its property is used.
        /// </summary>
        [SerializeField]
        private NumericText _attack;

        [SerializeField]
        private NumericText _defence;

        [SerializeField]
        private NumericText _mattack;

        [SerializeField]
        private NumericText _mdefence;

        [SerializeField]
        private NumericText _accuracy;

        [SerializeField]
        private NumericText _evasion;

        [SerializeField]
        private NumericText _critical;


        /// <summary>
        /// The getter returns what the NumericText currently holds, not a separately stored copy.
        /// </summary>
        public int attack
        {
            get
            {
                return _attack.number;
            }
            set
            {
                _attack.number = value;
            }
        }
        public int defence
        {
            get
            {
                return _defence.number;
            }
            set
            {
                _defence.number = value;
            }
        }
        public int mattack
        {
            get
            {
                return _mattack.number;
            }
            set
            {
                _mattack.number = value;
            }
        }
        public int mdefence
        {
            get
            {
                return _mdefence.number;
            }
            set
            {
                _mdefence.number = value;
            }
        }
        public int accuracy
        {
            get
            {
                return _accuracy.number;
            }
            set
            {
                _accuracy.number = value;
            }
        }
        public int evasion
        {
            get
            {
                return _evasion.number;
            }
            set
            {
                _evasion.number = value;
            }
        }
        public int critical
        {
            get
            {
                return _critical.number;
            }
            set
            {
                _critical.number = value;
            }
        }
    }
}
