/*
 * Shows a social login button only while the session isn't Facebook-logged. It hides itself when
 * the components provider is missing or SessionData.isFBLogged is set, checked on Awake and on
 * every OnEnable.
 */
using AppTemplateMaxi;
using Facebook.Unity;
using GarraVel;
using SpilGames.Unity.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Stories
{
    public class SocialLoginButton : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;

        private void OnEnable()
        {
            if (componentsProvider != null)
            {
                if (componentsProvider.components.Get<SessionData>().isFBLogged)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void Awake()
        {
            if (componentsProvider == null)
            {
                Debug.LogError("SocialLoginButton Components providre is missing");
                gameObject.SetActive(false);
                return;
            }

            if (componentsProvider.components.Get<SessionData>().isFBLogged)
            {
                gameObject.SetActive(false);
                return;
            }

            var button = GetComponent<Button>();
            if (button != null)
            {
                // Each click makes a new LoginProcessCommand and calls LoginToFacebook directly
                // rather than Execute, so FB.Init is not called on this path. The button hides on
                // success and stays visible on failure.
                button.onClick.AddListener(() =>
                {
                    var loginProcess = new LoginProcessCommand(componentsProvider.components);
                    loginProcess.onLoginCompleted += (isFBLogin) =>
                    {
                        gameObject.SetActive(!isFBLogin);
                    };
                    loginProcess.LoginToFacebook();
                });
            }
        }
    }
}
