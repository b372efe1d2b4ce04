using System.Collections.Generic;

using UnityEngine;

namespace GameDesign
{
    public class GDActionUpdateSoundParameter : GDAction 
    {
        [SerializeField, Tooltip("The object to update the sound parameter of")]
        private GDObjectSelectorAny m_onObject;

        [SerializeField, Tooltip("The value to give the parameter")]
        private GDValue m_gdValueFloat = null;

        [SerializeField, Tooltip("The sound parameter to update")]
        private Engine.Audio.SoundParameterId m_soundParameterId = new Engine.Audio.SoundParameterId();

        [SerializeField, Tooltip("If this is set to the name of a valid GD Audio FX, its audio object will be used to set the parameter")]
        private string m_onFXAudioObject = string.Empty;


        public Engine.Audio.SoundParameterId SoundParameter { get { return m_soundParameterId; } }


        public override void Execute(ref GDContext context)
        {
            if(m_gdValueFloat != null)
            {
                bool valid = false;
                float value = m_gdValueFloat.GetValueFloat(ref context, out valid);

                if(valid == true)
                {
                    List<GDObject> objectList = context.SelectObjects(m_onObject);

                    for(int i = 0; i < objectList.Count; i++)
                    {
                        bool handled = false;

                        if(m_onFXAudioObject.Length > 0)
                        {
                            GDAudioFX audioFX = objectList[i].GetFXComponent(m_onFXAudioObject) as GDAudioFX;

                            if(audioFX != null)
                            {
                                audioFX.SetParameter(m_soundParameterId, value);

                                handled = true;
                            }
                        }

                        if(handled == false)
                        {
                            GDAudioComponent audioComponent = objectList[i].AudioComponent;

                            if(audioComponent != null)
                            {
                                audioComponent.SetParameter(m_soundParameterId, value);
                            }
                        }
                    }

                    context.ReleaseSelectedObjects(objectList);
                }
            }
            else
            {
#if UNITY_EDITOR
                Debug.LogWarning("[GDActionUpdateSoundParameter] Invalid Value");
#endif
            }
        }

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
        }
    }
}
