/*
 * Listens to buy, sell and upgrade events from UnitRow and sends a UI analytics event for each
 * one. Clicks that arrive within BUTTON_TIMEOUT of the previous accepted click are dropped.
 */
using UnityEngine;

namespace BrataRen.ALDATIA
{
    public class ArmyManager : MonoBehaviour
    {
        /// <summary>
        /// This timestamp is shared by all three handlers. A buy followed quickly by a sell counts
        /// as one rapid double click, so the sell is ignored.
        /// </summary>
        float lastClick = 0;


        void Awake()
        {
            // The UnitRow events are reached through the type, so they are static. OnDestroy must
            // unsubscribe, or these handlers stay attached after this object is gone.
            UnitRow.OnBuy += OnBuy;
            UnitRow.OnSell += OnSell;
            UnitRow.OnUpgrade += OnUpgrade;
        }

        void OnDestroy()
        {
            UnitRow.OnBuy -= OnBuy;
            UnitRow.OnSell -= OnSell;
            UnitRow.OnUpgrade -= OnUpgrade;
        }
        void OnBuy(string unitId)
        {
            if (lastClick > Time.time - Constants.BUTTON_TIMEOUT) // if click faster than 0.1 sec, ignore
            {
                return;
            }
            lastClick = Time.time;
            AnalyticsUtils.SendUIEvent("buy", "barracks_menu");
        }

        void OnSell(string unitId)
        {
            if (lastClick > Time.time - Constants.BUTTON_TIMEOUT) // if click faster than 0.1 sec, ignore
            {
                return;
            }
            lastClick = Time.time;
            AnalyticsUtils.SendUIEvent("sell", "barracks_menu");
        }

        void OnUpgrade(string unitId)
        {
            if (lastClick > Time.time - Constants.BUTTON_TIMEOUT) // if click faster than 0.1 sec, ignore
            {
                return;
            }
            lastClick = Time.time;
            AnalyticsUtils.SendUIEvent("upgrade", "forge_menu");
        }
    }
}
