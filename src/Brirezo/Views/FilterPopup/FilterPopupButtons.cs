/*
 * Groups the filter popup's buttons by option. The card filter action pairs each job button with a
 * fixed job id, and any reference may be left empty because it skips null buttons.
 */
using UnityEngine.UI;
using Brirezo.Commands;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using UniRx;
using UnityEngine;

namespace Brirezo.Views.FilterPopup
{
    public class FilterPopupButtons : MonoBehaviour
    {
        public FilterPopupButton all;
        public FilterPopupButton deck;
        public FilterPopupButton assigned;
        public FilterPopupButton fighter;
        public FilterPopupButton ronin;
        public FilterPopupButton archer;
        public FilterPopupButton soldier;
        public FilterPopupButton warrior;
        public FilterPopupButton cleric;
        public FilterPopupButton logue;
        public FilterPopupButton magician;
    }
}
