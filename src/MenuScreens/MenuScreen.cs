/*
 * Contract every game-menu page fulfils: its menu component and entry strings, plus load,
 * per-frame update and draw steps.
 */
using System.Collections.Generic;
using test.GameComponents;

namespace test.MenuScreens
{
    public abstract class MenuScreen
    {
        public abstract MenuComponent Menu { get; }

        public abstract List<string> MenuItems { get; }
        
        public abstract void LoadMenu();

        public abstract void UpdateMenu();

        public abstract void DrawMenu();
    }
}
