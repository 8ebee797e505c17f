/*
 * A filter button that shows the sprites for its equipment part and job. Setting either property
 * re-runs Layout, which passes both values to the icons lookup. Without icons assigned, Layout
 * does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Brirezo.Components;
using Brirezo.Models;

namespace Brirezo.Views.Territory {
	public class EquipFilterButton : FilterButton {

		//猛獣と宝玉の所属するアイコン用。装備の部位ごとに変更する
		public EquipFilterSprite icons;

		//絞る装備の種類を決める（武器、ヘッドなど）
		[SerializeField] int m_part;

		//絞る装備の職業を決める
		[SerializeField] int m_jobId;

		public int part{
			get { return this.m_part; }
			set{
				this.m_part = value;
				this.Layout();
			}
		}

		public int jobId{
			get { return this.m_jobId; }
			set{
				this.m_jobId = value;
				this.Layout();
			}
		}

		public override void Layout(){
			if(this.icons != null){
				this.icons.Initialize(m_part, m_jobId);
			}
		}
	}
}
