/*
 * Loads and unloads a batch of child asset-bundle dependency groups according to how far each one
 * lies from this object on screen. Init passes the bundle manager to the base class and to every
 * child. After that, each PerformUpdate projects this object and each initialized child through
 * the camera, loads the children within range and unloads the rest. AreLoaded and
 * PossibleAreLoaded repeat the same range test and report true only when every in-range child is
 * loaded. The camera, screen size and chunk size are captured on first use and then reused, while
 * the cached child spacing is cleared on each orientation change.
 */
using GarraVel.AssetBundles;
using UnityEngine;

namespace GarraVel.LevelSelection
{
    public class AssetBundleDependenciesLoadManager : DynamicDependenciesLoader, IOrientationChangeHandler
    {
        public Vector2 offset = Vector2.zero;
        public bool checkX;
        public bool checkY;

        /// <summary>
        /// Parent group whose children are the units that get loaded and unloaded; Dependencies
        /// exposes this group to the base class.
        /// </summary>
        [SerializeField] private AssetBundleDependencies batchedDeps;

        /// <summary>
        /// Cached offset between the first two children. The zero vector means it has not been
        /// measured yet, so a true zero offset is measured again on every call.
        /// </summary>
        private Vector2 _dist = default(Vector2);

        private Camera camera;
        private float screenWidth;
        private float screenHeight;
        /// <summary>
        /// Pixel distance between the first two children on screen, measured once by the first
        /// update that has a camera; zero means it has not been measured yet.
        /// </summary>
        private float chunkSize;
        public bool isEnabled = true;
        public float updateDelay = 1f;

        /// <summary>
        /// A child is out of range only when its vertical pixel distance exceeds screensAmount
        /// screen heights and the part beyond that exceeds chunksAmount chunk sizes, so the cutoff
        /// is 2 * screenHeight + 2 * chunkSize.
        /// </summary>
        private const float screensAmount = 2.0f;
        private const float chunksAmount = 2.0f;

        private ScreenManager screenManager;

        public override IAssetBundleDependencies Dependencies => batchedDeps;

        /// <summary>
        /// Children are initialized with the same manager, so their IsInitialized already holds
        /// when PerformUpdate and the loaded checks examine them.
        /// </summary>
        public override void Init(IAssetBundleManager abm, int levelIndex)
        {
            base.Init(abm, levelIndex);
            foreach (var d in batchedDeps.Childs)
            {
                d.Init(abm);
            }
        }

        /// <summary>
        /// Reads the first two entries of the sequence, so it needs at least two. The result stays
        /// cached until OnOrientationChange clears it.
        /// </summary>
        public Vector2 FindDistanceBetweenDepControllers(System.Collections.Generic.IEnumerable<IAssetBundleDependencies> depControllers)
        {
            if (_dist != default(Vector2))
            {
                return _dist;
            }
            var enumerator = depControllers.GetEnumerator();
            enumerator.MoveNext();
            AssetBundleDependencies first = enumerator.Current as AssetBundleDependencies;
            enumerator.MoveNext();
            AssetBundleDependencies second = enumerator.Current as AssetBundleDependencies;
            Vector2 dist = second.transform.position - first.transform.position;
            _dist = dist;
            return dist;
        }

        private Vector2 PixelPos(Vector3 point)
        {
            var pixelPoint = camera.WorldToScreenPoint(point);
            return pixelPoint;
        }

        /// <summary>
        /// Divides the pixel position by the cached screen size, giving 0..1 for points on screen;
        /// ChunkPos does the same in units of chunkSize.
        /// </summary>
        private Vector2 ScreenPos(Vector3 point)
        {
            point = camera.WorldToScreenPoint(point);
            point.x /= screenWidth;
            point.y /= screenHeight;
            return point;
        }

        private Vector2 ChunkPos(Vector3 point)
        {
            point = camera.WorldToScreenPoint(point);
            point.x /= chunkSize;
            point.y /= chunkSize;
            return point;
        }



        /// <summary>
        /// Captures Camera.current together with the current screen size only while no camera is
        /// held, so the size is not refreshed afterwards. When Camera.current is null, the callers
        /// stop and report false.
        /// </summary>
        private void ProvideCamera()
        {
            if (camera == null)
            {
                camera = Camera.current;
                screenWidth = Screen.width;
                screenHeight = Screen.height;
            }
        }

        /// <summary>
        /// Returns false without touching any child until the base is initialized and a camera is
        /// available.
        /// </summary>
        public override bool PerformUpdate()
        {
            if (!base.PerformUpdate())
            {
                return false;
            }

            var deps = batchedDeps.ChildsArr;

            ProvideCamera();
            if (camera == null)
            {
                return false;
            }

            // Needs at least two children, because the on-screen spacing between the first two
            // becomes the chunk unit for the range rule.
            if (chunkSize == 0f)
            {
                var pixelPos0 = PixelPos(deps[0].transform.position);
                var pixelPos1 = PixelPos(deps[1].transform.position);
                chunkSize = (pixelPos0 - pixelPos1).magnitude;
            }

            for (int i = 0; i < deps.Length; i++)
            {
                var d = deps[i] as AssetBundleDependencies;
                // Children that were never initialized are neither loaded nor unloaded.
                if (!d.IsInitialized) continue;
                var str = PixelPos(transform.position);
                var dStr = PixelPos(d.transform.position);
                var dist = MathUtils.Abs(str - dStr);
                var matchesX = true;
                var matchesY = true;
                // Only the vertical distance can put a child out of range, and only when checkY is
                // set. With screenHeight 1000 and chunkSize 300, dist.y 2500 is 2.5 screens but
                // only 500/300 = 1.67 chunks beyond, so the child stays loaded. dist.y 2700 gives
                // 700/300 = 2.33 chunks and is unloaded.
                if (checkY && dist.y / screenHeight > screensAmount && (dist.y - screensAmount * screenHeight) / chunkSize > chunksAmount)
                {
                    matchesY = false;
                }

                var matchesAll = matchesX && matchesY;
                if (matchesAll)
                {
                    d.LoadDependencies();
                }
                else
                {
                    // Called again on every update for as long as the child stays out of range.
                    d.UnloadDependencies(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Reports false before the first successful PerformUpdate, since only the base update sets
        /// hasStartedUpdating.
        /// </summary>
        public override bool AreLoaded
        {
            get
            {
                if (!hasStartedUpdating)
                {
                    return false;
                }
                ProvideCamera();
                if (camera == null)
                {
                    return false;
                }

                var deps = batchedDeps.ChildsArr;

                for (int i = 0; i < batchedDeps.ChildsArr.Length; i++)
                {
                    var d = deps[i] as AssetBundleDependencies;
                    if (!d.IsInitialized) continue;

                    var str = PixelPos(transform.position);
                    var dStr = PixelPos(d.transform.position);
                    var dist = MathUtils.Abs(str - dStr);
                    var matchesX = true;
                    var matchesY = true;
                    if (checkY && dist.y / screenHeight > screensAmount && (dist.y - screensAmount * screenHeight) / chunkSize > chunksAmount)
                    {
                        matchesY = false;
                    }

                    var matchesAll = matchesX && matchesY;
                    if (matchesAll)
                    {
                        // A single in-range child that is still loading is enough for false;
                        // out-of-range and uninitialized children are ignored.
                        if (!d.AreDependenciesLoaded)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Uses the same range walk as AreLoaded, but checks each in-range child's
        /// possible-dependencies flag instead.
        /// </summary>
        public override bool PossibleAreLoaded
        {
            get
            {
                if (!hasStartedUpdating)
                {
                    return false;
                }
                ProvideCamera();
                if (camera == null)
                {
                    return false;
                }

                var deps = batchedDeps.ChildsArr;

                for (int i = 0; i < batchedDeps.ChildsArr.Length; i++)
                {
                    var d = deps[i] as AssetBundleDependencies;
                    if (!d.IsInitialized) continue;
                    var str = PixelPos(transform.position);
                    var dStr = PixelPos(d.transform.position);
                    var dist = MathUtils.Abs(str - dStr);
                    var matchesX = true;
                    var matchesY = true;
                    if (checkY && dist.y / screenHeight > screensAmount && (dist.y - screensAmount * screenHeight) / chunkSize > chunksAmount)
                    {
                        matchesY = false;
                    }

                    var matchesAll = matchesX && matchesY;
                    if (matchesAll)
                    {
                        if (!d.ArePossibleDependenciesLoaded)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void AddListener()
        {
        }

        public void RemoveListener()
        {
        }

        /// <summary>
        /// Subscribes to orientation changes so the cached child spacing is measured again in the
        /// new layout; calling this twice subscribes twice.
        /// </summary>
        public void InitWithScreenManager(ScreenManager screenManager)
        {
            this.screenManager = screenManager;
            this.screenManager.OrientationChanged += OnOrientationChange;
        }

        /// <summary>
        /// Only the child spacing cache is cleared; chunkSize and the cached screen size keep their
        /// values.
        /// </summary>
        public void OnOrientationChange(ScreenManager.Orientation orientation)
        {
            _dist = default(Vector2);
        }


        public void SwitchToLandscape()
        {
        }

        public void SwitchToPortrait()
        {
        }

        public void UpdateOrientation()
        {
        }

        public ScreenManager ScreenManager => screenManager;

    }
}
