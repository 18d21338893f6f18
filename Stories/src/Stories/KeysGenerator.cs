/*
 * Regenerates keys over time against a clock seeded from the Spil server time. InitGenerator pulls
 * the inventory, saved game state, config and event dispatcher from GameComponents, then requests
 * the server time; until the reply arrives isInited is false and Update does nothing. After that,
 * Update advances serverTime by real frame time and compares it with the saved lastKeyTimeStamp.
 * For every regeneration period that has ended it adds keys up to MAX_KEY_COUNT and moves the
 * stamp forward. OnKeysUsed restarts the timer when a use takes the count down from full, and the
 * notification triggers read IsMaxKeys and GetFullRegenerationTime.
 */
using UnityEngine;
using System;
using GarraVel;
using SpilGames.Unity;
using SpilGames.Unity.Base;
using SpilGames.Unity.Base.SDK;

namespace Stories
{
    public class KeysGenerator : MonoSingleton<KeysGenerator>
    {
        public Action onInited;

        protected GameComponents gameComponents;
        protected PlayerInventory inventory;
        protected GameStateDataSynchronizer playerGameStateData;
        protected GameConfig gameConfig;
        protected long timeOffset;
        protected IEventDispatcher eventDispatcher;
        /// <summary>
        /// Local DateTime ticks recorded when keys were spent before the server time arrived; zero
        /// means no such use is waiting to be applied.
        /// </summary>
        protected long outOfSyncTimeStamp;
        /// <summary>
        /// Current server time in milliseconds, seeded once from the server reply and then advanced
        /// by Update; every key timer here is measured against it.
        /// </summary>
        protected long serverTime;

        /// <summary>
        /// Set once the at-maximum event has been dispatched, so Update sends it a single time
        /// while the count stays at the maximum; cleared as soon as the count falls below.
        /// </summary>
        protected bool maxKeysDisplayed;

        public bool isInited { get; private set; }

        public override void Init()
        {
            dontDestroyOnLoad = true;
            base.Init();
        }

        public void InitGenerator(GameComponents components)
        {
            gameComponents = components;
            inventory = components.TryGet<PlayerInventory>();
            playerGameStateData = components.TryGet<GameStateDataSynchronizer>();
            gameConfig = components.TryGet<GameConfig>();
            eventDispatcher = components.TryGet<IEventDispatcher>();

            // A missing dependency logs and returns before the server time handlers are attached,
            // so isInited stays false and Update never gets past its first check.
            if (inventory == null)
            {
                Debug.LogError("PlayerInventory not found!");
                return;
            }

            if (playerGameStateData == null)
            {
                Debug.LogError("GameStateDataSynchronizer not found!");
                return;
            }

            if (gameConfig == null)
            {
                Debug.LogError("GameConfig not found!");
                return;
            }

            if (eventDispatcher == null)
            {
                Debug.LogError("IEventDispatcher not found!");
                return;
            }

            // The handlers are attached before the request is sent, so the reply reaches
            // OnServerTimeRequestSuccess or OnServerTimeRequestFailed.
            Spil.Instance.OnServerTimeRequestFailed += OnServerTimeRequestFailed;
            Spil.Instance.OnServerTimeRequestSuccess += OnServerTimeRequestSuccess;
            eventDispatcher.Register("KEYS_USED", OnKeysUsed);
            Spil.Instance.RequestServerTime();
        }

        private void OnServerTimeRequestFailed(SpilErrorMessage errorMessage)
        {
            // Retries after a 0.02 delay for as long as no server time has been received; the loop
            // stops once a success unsubscribes both handlers.
            if (!isInited)
            {
                Delayed.Call(0.02f, () => { Spil.Instance.RequestServerTime(); }, null);
            }
        }

        private void OnServerTimeRequestSuccess(long time)
        {
            // Unsubscribed on the first success, so later server time replies cannot reset
            // serverTime or rerun the setup below.
            Spil.Instance.OnServerTimeRequestFailed -= OnServerTimeRequestFailed;
            Spil.Instance.OnServerTimeRequestSuccess -= OnServerTimeRequestSuccess;
            Debug.Log("Server Time:" + time);
            Debug.Log("Date Time ms" + System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
           
            serverTime = time;
            // isInited is set before onInited is raised, so listeners such as
            // LocalNotificationInitializer already see the generator as ready.
            isInited = true;

            // A zero stamp means no timer is saved yet, either on a first run or because
            // OnKeysUsed stored "0" while the server time was unknown.
            if (playerGameStateData.data.GetLastKeyTimeStamp() == 0L)
            {
                if (outOfSyncTimeStamp == 0)
                {
                    playerGameStateData.data.lastKeyTimeStamp = serverTime.ToString();
                    playerGameStateData.SetDirty();
                }
                else
                {
                    // Back-dates the timer by the local time that passed since the keys were
                    // spent. Ticks are 100 ns, so dividing by TicksPerMillisecond gives
                    // milliseconds; if keys were spent 5 s before this reply, the stamp becomes
                    // serverTime - 5000.
                    long outOfSyncTimeOffset = (System.DateTime.Now.Ticks - outOfSyncTimeStamp) / TimeSpan.TicksPerMillisecond;
                    playerGameStateData.data.lastKeyTimeStamp = (serverTime - outOfSyncTimeOffset).ToString();
                    outOfSyncTimeStamp = 0;
                    playerGameStateData.SetDirty();
                }
            }

            onInited?.Invoke();
        }

        private void Update()
        {
            if(!isInited)
            {
                return;
            }
            // Advances the clock in milliseconds using unscaled time, so a Time.timeScale of zero
            // does not stop regeneration; for example, a 16.7 ms frame rounds to 17.
            serverTime += Convert.ToInt64(Time.unscaledDeltaTime*1000f);
            if (inventory == null) return;

            // At the maximum no timer runs. The event is dispatched only once, and the method
            // returns until the count drops again.
            if (IsMaxKeys())
            {
                if(!maxKeysDisplayed)
                {
                    eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", false, 0, false, false));
                    maxKeysDisplayed = true;
                }
                return;
            }
            else
            {
                maxKeysDisplayed = false;
            }

            var nextKeyTimeLeft = GetNextKeyTimeLeft();
            if (nextKeyTimeLeft <= 0)
            {
                // Counts the periods that have ended: with KEY_REGEN_TIME_IN_S at 600 and
                // nextKeyTimeLeft at -700, floor(700 / 600) + 1 gives 2 keys due.
                var keysTimerEnded = Mathf.FloorToInt(Math.Abs((float)nextKeyTimeLeft / (float)gameConfig.KEY_REGEN_TIME_IN_S)) + 1;
                // The grant is capped at the room left under MAX_KEY_COUNT, while the stamp below
                // still advances by all the periods that ended.
                var keysToAdd = Math.Min(keysTimerEnded, gameConfig.MAX_KEY_COUNT - inventory.keys);
                var keysTotal = inventory.keys + keysToAdd;
                inventory.AddKeys(keysToAdd, PlayerInventory.AddItemReason.Regeneration, string.Empty, string.Empty);

                // Moves the stamp forward by whole periods in milliseconds and keeps the partial
                // period already elapsed. In the example above it moves by 1,200,000 ms, so 1300 s
                // elapsed becomes 100 s and the next key is 500 s away.
                playerGameStateData.data.lastKeyTimeStamp = (playerGameStateData.data.GetLastKeyTimeStamp() + keysTimerEnded * gameConfig.KEY_REGEN_TIME_IN_S * 1000).ToString();
                playerGameStateData.SetDirty();

                nextKeyTimeLeft = GetNextKeyTimeLeft();
                // The flag passed is whether the new total is still under the maximum.
                eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", (keysTotal < gameConfig.MAX_KEY_COUNT), nextKeyTimeLeft));
            }else
            {
                eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", true, nextKeyTimeLeft));
            }
        }

        public bool IsMaxKeys()
        {
            return inventory.keys >= gameConfig.MAX_KEY_COUNT;
        }

        /// <summary>
        /// Seconds until the next key: the period minus the whole seconds elapsed since the stamp,
        /// with the milliseconds truncated by integer division. The value goes negative once one or
        /// more periods have passed unhandled.
        /// </summary>
        public int GetNextKeyTimeLeft()
        {
            int nextKeyIn = (int)(gameConfig.KEY_REGEN_TIME_IN_S - (serverTime - playerGameStateData.data.GetLastKeyTimeStamp()) / 1000L);
            return nextKeyIn;
        }

        /// <summary>
        /// Local time at which the count reaches the maximum: the current timer plus one full
        /// period for each key after the next one. With MAX_KEY_COUNT 5, 2 keys, 300 s left and
        /// 1800 s periods, that is 300 + 2 * 1800 = 3900 s from DateTime.Now. At the maximum it
        /// returns DateTime.Now.
        /// </summary>
        public DateTime GetFullRegenerationTime()
        {
            Debug.LogError("GetNextKeyTimeLeft() " + GetNextKeyTimeLeft());
            Debug.LogError("(gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) " + (gameConfig.MAX_KEY_COUNT - 1 - inventory.keys));
            Debug.LogError("(gameConfig.MAX_KEY_COUNT - 1 - inventory.keys)  * gameConfig.KEY_REGEN_TIME_IN_S " + ((gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) * gameConfig.KEY_REGEN_TIME_IN_S));
            Debug.LogError("GetNextKeyTimeLeft() + (gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) * gameConfig.KEY_REGEN_TIME_IN_S " + (GetNextKeyTimeLeft() + (gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) * gameConfig.KEY_REGEN_TIME_IN_S ));
            Debug.LogError("TimeSpan " + TimeSpan.FromSeconds(GetNextKeyTimeLeft() + (gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) * gameConfig.KEY_REGEN_TIME_IN_S));


            return IsMaxKeys() ? DateTime.Now : DateTime.Now.Add(TimeSpan.FromSeconds(GetNextKeyTimeLeft() + (gameConfig.MAX_KEY_COUNT - 1 - inventory.keys) * gameConfig.KEY_REGEN_TIME_IN_S));
        }

        private void OnKeysUsed(GarraVel.Event e)
        {
            KeysEvent evt = e as KeysEvent;

            // Nothing to restart while the count is still at the maximum.
            if (IsMaxKeys())
            {
                return;
            }

            // Only a use that takes the count down from full restarts the timer, because the
            // current count plus the amount must reach MAX_KEY_COUNT. With a maximum of 5 and 3
            // keys, an amount of 2 restarts the timer, while an amount of 1 keeps the running
            // timer.
            if (inventory.keys + evt.amount < gameConfig.MAX_KEY_COUNT)
            {
                return;
            }

            // Without the server time, the moment of use is kept as local ticks and the stamp is
            // zeroed, so OnServerTimeRequestSuccess can back-date it later.
            if (isInited)
            {
                playerGameStateData.data.lastKeyTimeStamp = serverTime.ToString();
                Debug.Log("Save server time:" + serverTime);
                Debug.Log("Server server time:"+GetServerTime());
                playerGameStateData.SetDirty();
                eventDispatcher.Dispatch(new KeysEvent("UPDATE_NEXT_KEY_TIME", true, GetNextKeyTimeLeft()));
            }
            else
            {
                outOfSyncTimeStamp = System.DateTime.Now.Ticks;
                playerGameStateData.data.lastKeyTimeStamp = "0";
                playerGameStateData.SetDirty();
            }

        }

        /// <summary>
        /// Unix time in milliseconds from the device clock, converted to UTC; it only feeds the log
        /// line in OnKeysUsed.
        /// </summary>
        private long GetServerTime()
        {
            long unixTimestamp = (long)(System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now) - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
            return unixTimestamp;
        }
    }
}
