/*
 * Sorts the current platform into a broad GeneralPlatform group. GeneralPlatformUtils uses the
 * runtime mapping of Application.platform in a playing built player. In the editor it takes an
 * editor path instead: this finds a subclass named
 * GarraVel.GeneralPlatform_VirtualMethodsForEditor by reflection, installs it as the shared
 * virtualMethods instance and forwards to its override. If that subclass can't be found or made,
 * the editor path logs an error and falls back to the runtime mapping.
 */
using System;
using UnityEngine;

namespace GarraVel
{
    public class GeneralPlatform_VirtualMethods
    {
        public virtual GeneralPlatform GetActivePlatform_Runtime()
        {
            // Any RuntimePlatform not named in a case below yields Unknown.
            var genPlatform = GeneralPlatform.Unknown;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    genPlatform = GeneralPlatform.Android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.tvOS:
                    genPlatform = GeneralPlatform.iOS;
                    break;
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.WP8Player:
                // Both editor platforms map to Standalone, so when the editor path falls back to
                // this method it reports Standalone.
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.SamsungTVPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    genPlatform = GeneralPlatform.Standalone;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    genPlatform = GeneralPlatform.WebGL;
                    break;
                case RuntimePlatform.PS4:
                case RuntimePlatform.PS3:
                case RuntimePlatform.PSP2:
                case RuntimePlatform.PSM:
                    genPlatform = GeneralPlatform.Playstation;
                    break;
                case RuntimePlatform.XBOX360:
                case RuntimePlatform.XboxOne:
                    genPlatform = GeneralPlatform.Xbox;
                    break;
                case RuntimePlatform.TizenPlayer:
                    genPlatform = GeneralPlatform.Tizen;
                    break;
                case RuntimePlatform.WiiU:
                    genPlatform = GeneralPlatform.Nintendo;
                    break;
                case RuntimePlatform.NaCl:
                case RuntimePlatform.FlashPlayer:
                case RuntimePlatform.BlackBerryPlayer:
                    genPlatform = GeneralPlatform.Other;
                    break;
            }

            return genPlatform;
        }

        public virtual GeneralPlatform GetActivePlatform_Editor()
        {
            ProvideEditorImplementation();

            // The != this test stops recursion when the installed editor subclass does not
            // override this method: its call lands back here, finds itself installed, and falls
            // through to the runtime mapping.
            if(GeneralPlatformUtils.virtualMethods != null && GeneralPlatformUtils.virtualMethods != this)
            {
                return GeneralPlatformUtils.virtualMethods.GetActivePlatform_Editor();
            }

            Debug.LogError("Wrong call of GetActivePlatform_Editor");

            return GetActivePlatform_Runtime();
        }

        private void ProvideEditorImplementation()
        {
            // Only null or the plain base class is replaced; any subclass already assigned is
            // kept, so once one is installed no further lookup happens.
            if(GeneralPlatformUtils.virtualMethods == null || GeneralPlatformUtils.virtualMethods.GetType() == typeof(GeneralPlatform_VirtualMethods))
            {
                var editorImplType = ReflectionUtils.FindType("GarraVel.GeneralPlatform_VirtualMethodsForEditor");

                if(editorImplType == null)
                {
                    Debug.LogError("No GarraVel.GeneralPlatform_VirtualMethodsForEditor class found.");
                }
                else
                {
                    // Activator needs a public parameterless constructor, and as yields null when
                    // the found type does not derive from this class.
                    GeneralPlatformUtils.virtualMethods = Activator.CreateInstance(editorImplType) as GeneralPlatform_VirtualMethods;

                    if(GeneralPlatformUtils.virtualMethods == null)
                    {
                        Debug.LogError("GeneralPlatformUtils.virtualMethods is null");
                    }
                }
            }
        }
    }

    public static class GeneralPlatformUtils
    {
        /// <summary>
        /// Starts as the base class so runtime detection works without setup; the editor path
        /// replaces it on first use.
        /// </summary>
        public static GeneralPlatform_VirtualMethods virtualMethods = new GeneralPlatform_VirtualMethods();

        public static GeneralPlatform GetActivePlatform()
        {
            // Play mode inside the editor and edit mode both take the editor path; only a running
            // built player uses the runtime mapping.
            if(Application.isPlaying && !Application.isEditor)
            {
                return virtualMethods.GetActivePlatform_Runtime();
            }

            return virtualMethods.GetActivePlatform_Editor();
        }
    }
}
