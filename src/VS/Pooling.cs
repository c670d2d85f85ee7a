using System;
using System.Collections.Generic;
using UnityEngine;

namespace VS{
    //The point of this class is 
    //- to reuse instances for pooled objects and
    //- to avoid instantiating an object at runtime

    //This means:
    //- You can actively use Instantiate in favor of FindObjectOfType
    //- You don't even have to use Pool if you want to use it for eg. scene objects as the TYPE of GameObject won't change as GameObject is never instantiated

    //PoolingManager.Destroy is a wrapper for Destroy

    [Serializable]
    public class Pool{

        public GameObject prefab; //The prefab associated with that pool
        public int amount; //Available instances
        /// <summary>
        /// Counts handed out instances; GetAvailable treats it as the index of the next free slot.
        /// </summary>
        protected int numInUse; //Total instances in use (the size increases if you have a looping function instantiating objects: before your action is removed, you want to instantiate something, but all existing instances are still in progress)
        private GameObject[] instances; //If the instantiation fails(?) you don't have to worry about it as this reference will be overwritten at Restore() anyway
        public GameObject poolObject; //Just here to keep clean scene hierarchy and parenting

        /// <summary>
        /// Needs PoolingManager.inst and its poolStorage set, otherwise the constructor throws.
        /// </summary>
        public Pool(GameObject prefab, int amount = 1){
            this.prefab = prefab;
            this.amount = amount;
            this.numInUse = 0;

            this.instances = new GameObject[amount];

            this.poolObject = new GameObject(prefab.name);
            poolObject.transform.SetParent( PoolingManager.inst.poolStorage.transform );

        }

        /// <summary>
        /// When the pool is full it grows by amount/10, kept between 2 and 10, and hands out one of
        /// the new instances.
        /// </summary>
        public GameObject GetAvailable(){

            if(IsAvailable()){

                var pool = PoolingManager.GetPool(prefab);
                // Goes back through the manager lookup, so this only works for the pool registered
                // under this prefab.
                return pool.instances[this.numInUse++];

            }else{

                Debug.LogWarning("Pool of "+prefab.name+" is out of storage. Expanding Pool...");
                Expand(Mathf.Clamp(amount/10, 2, 10));
                return GetAvailable();

            }
            
        }

        private void Expand(int amount){

            // The new instances reach this pool only through AddPooled, which searches for empty
            // slots, so the array is resized first.
            Array.Resize(ref this.instances, this.amount+amount);
            SetupPartly(this.amount, this.amount+amount);
            this.amount += amount;

        }

        public bool IsAvailable(){
            return numInUse < amount;
        }

        /// <summary>
        /// Each instance calls AddPooled, which puts it in the first empty slot of the pool
        /// registered for the prefab.
        /// </summary>
        public void SetupPartly(int startID, int endID){

            for(int i = startID; i < endID; i++){
                var go = GameObject.Instantiate(prefab);

                go.transform.SetParent(poolObject.transform);
                PoolingManager.AddPooled(prefab, go);
                go.SetActive(false);
            }

        }

        /// <summary>
        /// The instance must belong to this pool; otherwise the index is -1 and the array access
        /// throws. It swaps places with the last handed-out instance, so it is handed out next.
        /// </summary>
        public void Restore(GameObject pooled){
            
            instances[GetInstanceID(pooled)] = instances[--numInUse];
            instances[numInUse] = pooled;

        }

        public void Setup(){

            if(instances == null)
                instances = new GameObject[amount];

            if(prefab == null)
                throw new NullReferenceException();

            SetupPartly(0, amount);

        }

        //This function automatically adds an instance to the array
        public void AddInstance(GameObject instance){
            instances[GetAvailableID()] = instance;
        }

        /// <summary>
        /// When every slot is full, slot 0 is reused and the object there is dropped from the
        /// array.
        /// </summary>
        protected int GetAvailableID(){
            for(int i = 0; i < instances.Length; i++){
                if(instances[i] == null)
                    return i;
            }

            Debug.LogWarning("Pool overflow, overwriting #0.");
            return 0;
        }
        /// <summary>
        /// Compares only the first amount slots, by reference.
        /// </summary>
        public int GetInstanceID(GameObject pooled){
            for(int i = 0; i < amount; i++){
                if(instances[i] == pooled)
                    return i;
            }

            return -1;
        }

    }

    [Serializable]
    public class PoolingManager{

        public static PoolingManager inst;
        public Dictionary<GameObject, Pool> pools;
        public GameObject poolStorage;

        /// <summary>
        /// Each new manager replaces the static inst that every static method here uses.
        /// </summary>
        public PoolingManager(){
            inst = this;
            pools = new Dictionary<GameObject, Pool>();
        }

        ~PoolingManager(){
        }

        public static void AddPooled(GameObject prefab, GameObject pooled){
            var pools = inst.pools;
            
            if(pools.ContainsKey(prefab)){
                GetPool(prefab).AddInstance(pooled);
            }else{
                // An unknown prefab gets a pool with one slot, which the instance fills at once.
                var pool = new Pool(prefab, 1); //Add 1, clamp to empty place in AddInstance, concept: by AddInstance you gain a new Instance-Instance
                pool.AddInstance(pooled);

                pools.Add(prefab, pool);
            }
            
        }

        public static Pool CreatePool(GameObject prefab, int storage){

            //Search
            Pool pool;
            // An existing pool is returned as it is; storage is ignored.
            if(inst.pools.ContainsKey(prefab)){
                inst.pools.TryGetValue(prefab, out pool);

                return pool;
            }

            //Create
            pool = new Pool(prefab, storage);

            //Add pool
            inst.pools.Add(prefab, pool);

            return pool;

        }

        public static Pool GetPool(GameObject prefab){

            Pool pool;
            if(inst.pools.TryGetValue(prefab, out pool)){
                return pool;
            }

            return null;

        }

        /// <summary>
        /// Takes the prefab as its key; a full pool grows before it hands out an instance.
        /// </summary>
        public static GameObject Instantiate(GameObject prefab){
            
            var pool = GetPool(prefab);
            var fromPool = pool.GetAvailable();

            fromPool.SetActive(true);

            return fromPool;

        }

        //pooled = a clone handed out by a pool: the pool holding it takes it back
        public static void Destroy(GameObject pooled){
            
            var pool = new List<Pool>(inst.pools.Values).Find(p => p.GetInstanceID(pooled) >= 0);

            //Is not a pooled object, destroy it
            if(pool == null){
                GameObject.Destroy(pooled);
                return;
            }

            Debug.Log("Destroying pooled "+pooled.gameObject);
            pool.Restore(pooled);

            //This is the important part: you have to set the number of available objects back to the original, so all semi invisibles are restored
            pooled.SetActive(false);
            pooled.transform.SetParent(pool.poolObject.transform);

        }

    }

}
