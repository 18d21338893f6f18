/*
 * Singleton that owns the debug console instance. Init instantiates the console prefab under the
 * canvas and registers it in the shared container. It then subscribes to the show, hide and toggle
 * events, adds a close command and initializes ConsoleCheats. OnDestroy undoes the three
 * subscriptions.
 */
using Garravel.Console;
using GarraVel;
using GarraVel.Debugging;
using Stories;
using UnityEngine;
using UnityEngine.UI;

namespace AppTemplateMaxi
{
    public class SmartConsoleManager : MonoSingleton<SmartConsoleManager>
    {
        public ComponentsProvider componentProvider;
        public SmartConsole smartConsolePrefab;
        public Transform canvasTransform;

        private IEventDispatcher eventDispatcher;
        private SmartConsole smartConsole;

        public override void Init()
        {
            base.Init();
            // Init must run before any of the handlers, because they all use smartConsole without
            // a null check.
            smartConsole = Instantiate(smartConsolePrefab, canvasTransform);
            componentProvider.components.Register(smartConsole);

            eventDispatcher = componentProvider.components.Get<IEventDispatcher>();
            eventDispatcher.Register(SmartConsoleEvent.SHOW_CONSOLE, OnShowConsole);
            eventDispatcher.Register(SmartConsoleEvent.HIDE_CONSOLE, OnHideConsole);
            eventDispatcher.Register(SmartConsoleEvent.TOGGLE_CONSOLE, OnToggleConsole);
            smartConsole.RegisterCommand("close", "close", "Closes the console", OnCloseCommand);

            // ConsoleCheats is initialized last, once the console and its close command are in
            // place.
            componentProvider.components.Get<ConsoleCheats>().Init();
        }

        private void OnShowConsole(Event basicEvent)
        {
            smartConsole.Show();
        }

        private void OnHideConsole(Event basicEvent)
        {
            smartConsole.Hide();
        }

        private void OnToggleConsole(Event basicEvent)
        {
            // The console's own activeSelf stands for visibility, so toggling shows it when
            // inactive and hides it when active.
            if (smartConsole.gameObject.activeSelf)
            {
                smartConsole.Hide();
            }
            else
            {
                smartConsole.Show();
            }
        }

        private void OnCloseCommand(string command)
        {
            smartConsole.Hide();
        }

        private void OnDestroy()
        {
            // eventDispatcher is set only in Init, so this check covers a manager destroyed before
            // Init ran.
            if (eventDispatcher != null)
            {
                eventDispatcher.Unregister(SmartConsoleEvent.SHOW_CONSOLE, OnShowConsole);
                eventDispatcher.Unregister(SmartConsoleEvent.HIDE_CONSOLE, OnHideConsole);
                eventDispatcher.Unregister(SmartConsoleEvent.TOGGLE_CONSOLE, OnToggleConsole);
            }
        }
    }
}
