using System;
using System.Collections.Generic;
using UnityEngine;

namespace MenuSystem
{
    public enum MenuType
    {
        Main,
        InGame,
        StageFailed,
        StageFailedChestGained,
        StageCompleted,
        StagePassed,
        TryAgain,
        Store,
        Tournament,
        TournamentInfoPopup,
        TournamentSummary,
        NameChangePopup
    }

    /// <summary>
    /// A screen that the MenuManager presents over the others. Screens with no class of their own
    /// are plain Menus whose buttons the scene wires.
    /// </summary>
    public class Menu : MonoBehaviour
    {
        public MenuType type;

        protected internal MenuManager _menuManager;

        internal virtual void Present(Action onComplete)
        {
            onComplete();
        }

        internal virtual void OnMenuWillAppear() { }

        internal virtual void OnMenuWillDisappear() { }

        internal virtual void OnMenuDidDisappear() { }

        internal virtual void OnBackButtonClicked() { }
    }

    /// <summary>
    /// A stack of menus; only the top one is active.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        public Menu[] menus;

        private readonly List<Menu> stack = new List<Menu>();

        public Menu activeMenu
        {
            get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
        }

        /// <summary>
        /// Shows the menu over the stack; a menu already on the stack is popped back to.
        /// </summary>
        public void PresentMenu(MenuType type)
        {
            Menu menu = Array.Find(menus, m => m.type == type);
            if (stack.Contains(menu))
            {
                while (activeMenu != menu)
                {
                    Pop();
                }
            }
            else
            {
                if (activeMenu != null)
                {
                    activeMenu.gameObject.SetActive(false);
                }
                menu._menuManager = this;
                stack.Add(menu);
                menu.gameObject.SetActive(true);
            }
            menu.OnMenuWillAppear();
            menu.Present(delegate { });
        }

        public void Pop()
        {
            Menu menu = activeMenu;
            stack.Remove(menu);
            menu.OnMenuWillDisappear();
            menu.gameObject.SetActive(false);
            menu.OnMenuDidDisappear();
            if (activeMenu != null)
            {
                activeMenu.gameObject.SetActive(true);
            }
        }
    }
}
