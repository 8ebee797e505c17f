/*
 * Exposes seven equipment stats as int properties. Each one reads and writes its own NumericText,
 * so the panel shows whatever number was last set. UIEquipmentDetail sets all seven from the
 * record on each SetItem. Every field must be assigned in the inspector, or using its property
 * fails with a null reference.
 */
using UnityEngine;
using UnityEngine.UI;
using Or.UI;
using Or.DI;

namespace Brirezo.Components.UI
{
	public class UIEquipmentStandardPropertie : MonoBehaviour
	{
		// 物攻
		[SerializeField]
		private NumericText _attack;

		// 物防
		[SerializeField]
		private NumericText _defence;

		// 魔攻
		[SerializeField]
		private NumericText _mattack;

		// 魔防
		[SerializeField]
		private NumericText _mdefence;

		// 命中
		[SerializeField]
		private NumericText _accuracy;
		
		// 回避
		[SerializeField]
		private NumericText _evasion;
		
		// クリティカル
		[SerializeField]
		private NumericText _critical;
		
		// 物攻値の表示
		public int attack
		{
			get
			{
				// Reads back the displayed number; there is no separate stored value.
				return _attack.number;
			}
			set
			{
				_attack.number = value;
			}
		}
		// 物防値の表示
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
		// 魔攻値の表示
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
		// 魔防値の表示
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
		// 命中値の表示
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
		// 回避値の表示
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
		// クリティカル値の表示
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
