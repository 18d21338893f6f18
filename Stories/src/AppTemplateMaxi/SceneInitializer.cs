/*
 * Scene component that LoadNextSceneState finds and starts; subclasses report onProgress and call
 * Finish to raise onFinish.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;

namespace AppTemplateMaxi
{
	public abstract class SceneInitializer : MonoBehaviour
	{
		public Action<float, long, long> onProgress;
		public Action onFinish;

		public abstract void StartInitialization();

		public virtual void Finish () 
		{ 			
			if(onFinish != null)
			{
				onFinish();
			}
		}

	}
}
