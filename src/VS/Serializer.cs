/*
 * Two base types, one a MonoBehaviour and one a ScriptableObject, that each carry a serialized
 * string ID and a uint id. They hook Unity's serialization callbacks, and before every
 * serialization OnBeforeSerialize calls SetupGUID.
 */
using System;
using UnityEngine;

namespace VS{
    //Dictionarized MonoBehaviour - add all objects to a dictionary for managing and quering the objects in the future
    public class DictionarizedSerializedMonoBehaviour : MonoBehaviour, ISerializationCallbackReceiver{
        
        [SerializeField] protected string serializedID;
        public uint id;

        /// <summary>
        /// Read-only from outside; the value comes from Unity serialization or from subclasses.
        /// </summary>
        public string SerializedID{get{return serializedID;}}

        void Start (){

        }
        void Update (){
        
        }
        public void OnBeforeSerialize(){
            SetupGUID();
        }

        public void OnAfterDeserialize(){

        }

        private void SetupGUID(){

        }

    }

    [Serializable]
    public class DictionarizedSerializedScriptableObject : VS.Assets.DictionarizedScriptableObject, ISerializationCallbackReceiver{
        
        [SerializeField] protected string serializedID;
        public uint id;

        public string SerializedID{get{return serializedID;}}

        void Start (){

        }
        void Update (){
        
        }
        public void OnBeforeSerialize(){
            SetupGUID();
        }

        public void OnAfterDeserialize(){

        }

        private void SetupGUID(){

        }

    }

}
