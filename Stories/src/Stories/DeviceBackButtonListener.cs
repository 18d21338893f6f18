using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Stories{
public class DeviceBackButtonListener : MonoBehaviour
{
	Button backButton;

	void Awake()
	{
		this.backButton = this.GetComponent<Button>();
	}

	void Update()
	{
		#if UNITY_TVOS
		return;
		#else
		if ((UnityEngine.Application.platform == RuntimePlatform.Android ||        
		     UnityEngine.Application.platform == RuntimePlatform.WindowsEditor ||
		     UnityEngine.Application.platform == RuntimePlatform.OSXEditor ) &&
		    Input.GetKeyDown(KeyCode.Escape) &&
		    this.gameObject.activeInHierarchy)
		{
			if (this.backButton != null && this.backButton.onClick != null)
				this.backButton.onClick.Invoke();
		}
		#endif

	}
}
}
