/*
 * Persists Unity objects as files under the persistent data path and rebuilds them, keeping
 * references between objects created at runtime intact across sessions. Each object file holds its
 * type name on the first line and JSON after it. A referenced object with a negative instance ID
 * gets a lasting save ID from a PlayerPrefs counter and its own file, and references to it in the
 * JSON are tagged with that ID. On load, referenced files are read and registered first, so stored
 * instance IDs can be swapped for the new ones before the JSON is applied. Changes reported by
 * ISavable listeners are queued and written by background jobs started from Update, and a failed
 * job is saved again on the main thread.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.SceneManagement;

using Object = UnityEngine.Object;

[Serializable]
public class SaveManager : Singleton<SaveManager>
{
    /// <summary>
    /// Links a lasting save ID, which names the object's file under SavesPath and is written into
    /// references to it, to a live object.
    /// </summary>
    public class InstantiatedObject
    {
        public int saveId;
        /// <summary>
        /// Captured once at construction; matched against the instanceID and m_FileID numbers that
        /// appear in serialized JSON.
        /// </summary>
        public int instanceId;
        public Object instance;
        /// <summary>
        /// Set only after a write succeeds; lets SaveObject skip an ISavable that is reached again
        /// as someone else's reference.
        /// </summary>
        public bool saved;
        public bool saving;

        public InstantiatedObject (int saveId, Object instance)
        {
            this.saveId = saveId;
            this.instance = instance;

            this.instanceId = instance.GetInstanceID();
        }
    }

    public SaveCell saveCell;

    /// <summary>
    /// Ends with a separator, so LoadObject(int) can append a save ID by plain string
    /// concatenation.
    /// </summary>
    static string SavesPath;

    private const string EncryptionPassword = "You can change this password if you want";

    public delegate void Loaded();
    public Loaded loaded;    

    /// <summary>
    /// Background jobs started by CheckJobs that have not yet been collected after finishing.
    /// </summary>
    private readonly List<SaveJob> currentSaveJobs = new List<SaveJob>();
    private bool inUpdate = false;

    /// <summary>
    /// Every object that has been given a save ID, by saving or by loading; all lookups in it are
    /// linear Find calls.
    /// </summary>
    private readonly List<InstantiatedObject> instantiatedObjectsList = new List<InstantiatedObject>();

    #region NeedToSave

    /// <summary>
    /// Tracked objects whose change listener fired, waiting for the next Update to receive a
    /// background job.
    /// </summary>
    private readonly List<InstantiatedObject> needToSaveSavables = new List<InstantiatedObject>();
    /// <summary>
    /// Objects whose background job failed; CheckJobs saves one of them per frame.
    /// </summary>
    private readonly List<InstantiatedObject> needToSaveOnMainThreadSavables = new List<InstantiatedObject>();

    #endregion

    public List<Object> failedObjects = new List<Object>();

    void Awake()
    {
        // A second SaveManager removes its own GameObject, so only the singleton instance
        // registers for low memory and sets SavesPath.
        if (Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        Application.lowMemory += OnLowMemory;

        SavesPath = Path.Combine(Application.persistentDataPath, "saves/");
    }

    void OnLowMemory ()
    {
        Debug.LogError("Low memory!");

        GC.Collect();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    int GenerateID ()
    {
        // GetInt returns 0 when the key is absent, so the first ID is 1; the counter is stored, so
        // later sessions continue from the highest ID handed out.
        int num = PlayerPrefs.GetInt("SaveManagerMaxID");
        PlayerPrefs.SetInt("SaveManagerMaxID", ++num);

        return num;
    }

    /// <summary>
    /// Удаление всех данных
    /// </summary>
    public static void ClearData ()
    {
        // Set here as well because this static method can run before Awake has set the path.
        SavesPath = Path.Combine(Application.persistentDataPath, "saves/");

        if (string.IsNullOrEmpty(SavesPath))
        {
            SavesPath = Path.Combine(Application.persistentDataPath, "saves/");
        }

        // Only the saves folder is deleted; data.json and the ID counter in PlayerPrefs are left,
        // so new IDs keep counting up.
        if (Directory.Exists(SavesPath))
            Directory.Delete(SavesPath, true);
    }

    public void LoadData()
    {
        if (File.Exists(Path.Combine(Application.persistentDataPath, "data.json")))
        {
            saveCell = Load(Path.Combine(Application.persistentDataPath, "data.json"));
        }

        // Invoked whether or not data.json existed, so listeners run on a first start too.
        if (loaded != null)
            loaded();
    }

    SaveCell Load(string path)
    {
        // Overwrites the fields of the existing saveCell instead of creating a new object.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(path), saveCell);

        return saveCell;
    }

    T LoadScriptableObject<T>(string path, T obj) where T : Object
    {
        string rawData = File.ReadAllText(path);
        // The first line is the type name written by Save; everything after it is the JSON body.
        List<string> saveList = new List<string>(rawData.Split('\n'));

        if (saveList.Count < 2)
        {
            return null;
        }

        Type type = Type.GetType(saveList[0]);
        if (type == null)
        {
            return null;
        }

        saveList.RemoveAt(0);

        // Joining with an empty string drops the newlines; JSON still parses, and the reference
        // regexes allow for this with \s*.
        string saveInfo = string.Join(string.Empty, saveList.ToArray());

        // Must run before ReplaceFieldReferences: the referenced objects have to be loaded and
        // registered so their new instance IDs are known.
        LoadFieldReferences(obj, saveInfo);

        saveInfo = ReplaceFieldReferences(saveInfo);

        JsonUtility.FromJsonOverwrite(saveInfo, obj);

        // From here on a change reported by the object reaches SaveSaveable.
        if (obj is ISavable savable)
            savable.SetNeedToSaveListener(SaveSaveable);

        return obj;
    }

    void LoadFieldReferences (Object obj, string json)
    {
        // Only public fields are scanned, here and in SaveFieldsReferences, so references held in
        // other fields are not followed.
        FieldInfo[] fieldInfos = obj.GetType().GetFields();

        foreach (FieldInfo fieldInfo in fieldInfos)
        {
            object value = fieldInfo.GetValue(obj);

            // Whether a field is a collection is decided by its current value on the target, not
            // by its declared type.
            if (value is ICollection)
            {
                LoadCollection (json, fieldInfo);
            }
            else
            {
                bool mustBeSaved = fieldInfo.FieldType.IsSubclassOf(typeof(UnityEngine.Object));

                if (mustBeSaved)
                {
                    LoadReference(json, fieldInfo);
                }
            }
        }
    }

    void LoadReference(string json, FieldInfo fieldInfo)
    {
        // For a field named icon this matches from "icon": { up to the first closing brace, which
        // is where its saveManagerID sits.
        string fieldString = "\"" + fieldInfo.Name + "\":\\s*\\{[^\\}]*";

        Regex fieldRegex = new Regex(fieldString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        Match fieldMatch = fieldRegex.Match(json);

        string searchString = "\"saveManagerID\":\\s*[0-9]+";
        Regex regex = new Regex(searchString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        // When the field is absent, fieldMatch.Value is empty and nothing is found.
        Match match = regex.Match(fieldMatch.Value);

        if (match.Success)
        {
            string[] contents = match.Value.Split(':');

            int saveId;
            if (contents.Length >= 2 && int.TryParse(contents[1], out saveId))
            {
                // The result is not used here; loading registers the object in
                // instantiatedObjectsList, which ReplaceFieldReferences then reads.
                LoadObject(saveId);
            }
        }

    }

    void LoadCollection(string json, FieldInfo fieldInfo)
    {
        // Matches from "fieldName": [ up to the first closing bracket, so every saveManagerID
        // inside the array is found.
        string fieldString = "\"" + fieldInfo.Name + "\":\\s*\\[[^\\]]*";

        Regex fieldRegex = new Regex(fieldString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        Match fieldMatch = fieldRegex.Match(json);

        if (fieldMatch.Success)
        {
            string searchString = "\"saveManagerID\":\\s*[0-9]+";
            Regex regex = new Regex(searchString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            MatchCollection matchCollection = regex.Matches(fieldMatch.Value);

            foreach (Match match in matchCollection)
            {
                string[] contents = match.Value.Split(':');

                int saveId;
                if (contents.Length >= 2 && int.TryParse(contents[1], out saveId))
                {
                    LoadObject(saveId);
                }
            }
        }
    }

    UnityEngine.Object LoadObject(int saveId)
    {
        // An object already loaded or saved in this session is returned as it is; this also ends
        // loops between objects that refer to each other.
        InstantiatedObject existingObject = instantiatedObjectsList.Find(obj => obj.saveId == saveId);
        if (existingObject != null)
        {
            return existingObject.instance;
        }

        string location = SavesPath + saveId;

        // ReadAllLines splits on line breaks, so the type name comes out without a trailing line
        // end.
        List<string> saveList = new List<string>(File.ReadAllLines(location));

        if (saveList.Count < 2)
            return null;

        Type type = Type.GetType(saveList[0]);
        if (type == null)
            return null;

        saveList.RemoveAt(0);

        UnityEngine.Object obj = null;

        // ScriptableObjects have to be made by CreateInstance; other types go through their
        // parameterless constructor.
        if (type.IsSubclassOf(typeof(ScriptableObject)))
        {
            obj = ScriptableObject.CreateInstance(type);
        }
        else
        {
            obj = Activator.CreateInstance(type) as UnityEngine.Object;
        }

        string saveInfo = string.Join(string.Empty, saveList.ToArray());

        // Registered before its own references are loaded, so one that refers back to it gets
        // this instance instead of loading it again.
        existingObject = new InstantiatedObject(saveId, obj);
        instantiatedObjectsList.Add(existingObject);

        // Its own references are loaded and swapped for live instance IDs, as in
        // LoadScriptableObject.
        LoadFieldReferences(obj, saveInfo);
        saveInfo = ReplaceFieldReferences(saveInfo);

        JsonUtility.FromJsonOverwrite(saveInfo, obj);

        if (obj is ISavable savable)
            savable.SetNeedToSaveListener(SaveSaveable);

        return obj;
    }

    /// <summary>
    /// Загрузка данных из сохранения. Если нет сохранений, то будет создан новый объект с конструктором
    /// </summary>
    /// <param name="name">уникальный идентификатор в системе</param>
    public T LoadObject<T>(string name, T target = null) where T : UnityEngine.Object
    {
        // With no target given, a fresh object is made and named; the name is also the file name
        // under SavesPath.
        if (target == null)
        {
            if (typeof(T).IsSubclassOf(typeof(ScriptableObject)))
            {
                target = ScriptableObject.CreateInstance(typeof(T)) as T;
            }
            else
            {
                target = System.Activator.CreateInstance<T>();
            }

            target.name = name;
        }
        
        string filePath = Path.Combine(SavesPath, name);
        
        // With no file, the new or given object is returned unchanged.
        if (File.Exists(filePath))
        {
            // An object loaded by name is not added to instantiatedObjectsList, so SaveSaveable
            // later writes it back under its name.
            target = LoadScriptableObject<T>(filePath, target);
        }

        return target;
    }

    /// <summary>
    /// Загрузка данных. Если нет сохранений, то будет создан новый объект с конструктором
    /// </summary>
    /// <param name="name">уникальный идентификатор в системе</param>
    public T LoadScriptableObject<T>(string name) where T : ScriptableObject
    {
        // Always starts from a new instance; the stored JSON, if any, overwrites its fields.
        T savedElement = ScriptableObject.CreateInstance<T>();
        savedElement.name = name;
        
        string filePath = Path.Combine(SavesPath, name);

        if (File.Exists(filePath))
        {
            savedElement = LoadScriptableObject<T>(filePath, savedElement);
        }

        return savedElement;
    }

    public void SaveData()
    {
        Save(Path.Combine(Application.persistentDataPath, "data.json"));
    }

    void Save (string path)
    {
        string json = JsonUtility.ToJson(saveCell);
        
        // The directory is taken as everything before the last '/' in the path.
        List<string> splitString = new List<string>(path.Split('/'));
        splitString.RemoveAt(splitString.Count - 1);

        string location = string.Join("/", splitString.ToArray());

        if (!Directory.Exists(location))
            Directory.CreateDirectory(location);

        File.WriteAllText(path, json);
    }

    void Save (Object obj, string directory, string fileName)
    {
        // GetType() as a string gives the full type name, which LoadObject and
        // LoadScriptableObject pass to Type.GetType.
        string typeString = obj.GetType() + "\n";

        string json = null;

        json = JsonUtility.ToJson(obj, true);

        if (!Directory.Exists(directory))
        {
            DirectoryInfo directoryInfo = (Directory.CreateDirectory(directory));
            if (!directoryInfo.Exists)
            {
                throw new Exception("Error creating directory " + directory);
            }
        }

        // Runs before RemoveUnsupportedObjects: referenced objects are registered here, and a
        // reference whose instance ID is not in instantiatedObjectsList would be stripped.
        SaveFieldsReferences(obj);

        // Drops every top-level field that still points at an untracked object, such as a scene
        // object or an asset.
        json = RemoveUnsupportedObjects(json);

        // Tags the remaining references with the save IDs that loading follows.
        json = AddFieldReferencesToJson(json);

        string saveInfo = typeString + json;

        File.WriteAllText(Path.Combine(directory, fileName), saveInfo);
    }

    void SaveFieldsReferences (object obj)
    {
        FieldInfo[] fieldInfos = obj.GetType().GetFields();
        
        foreach (FieldInfo fieldInfo in fieldInfos)
        {
            object value = fieldInfo.GetValue(obj);

            if (value == null)
                continue;

            Object unityObject = value as Object;
            if (unityObject != null)
            {
                // Writes each tracked referenced object to its own file before this object's file
                // is written.
                SaveUnityObject(unityObject);
            }
            else
            {
                ICollection collection = value as ICollection;
                if (collection != null)
                {
                    SaveCollection(collection);
                }
            }
        }
    }

    void SaveCollection (ICollection collection)
    {
        foreach (object item in collection)
        {
            if (item == null)
            {
                continue;
            }

            Object unityObject = item as Object;
            // Registers the item and hands out a save ID if needed; null, non-Unity items and
            // items it refuses give null and are skipped.
            InstantiatedObject instantiated = GetInstantiatedObject(unityObject);

            if (instantiated == null)
                continue;

            // Unity's bool conversion is false for a destroyed object as well as for null.
            if (unityObject)
                SaveObject(unityObject, true, true);
        }
    }

    InstantiatedObject GetInstantiatedObject (Object unityObject)
    {
        if (unityObject == null)
            return null;

        int instanceId = unityObject.GetInstanceID();

        // Only objects with negative instance IDs are tracked and given save IDs.
        if (instanceId >= 0)
            return null;

        // GameObjects and MonoBehaviours are never given save IDs and are not saved as references.
        if (unityObject is GameObject || unityObject is MonoBehaviour)
            return null;

        InstantiatedObject existingObject = instantiatedObjectsList.Find(findObj => findObj.instance == unityObject);

        if (existingObject == null)
        {
            // A new save ID also registers the change listener, so later edits to the object queue
            // its own save.
            existingObject = new InstantiatedObject(GenerateID(), unityObject);
            instantiatedObjectsList.Add(existingObject);

            if (unityObject is ISavable savable)
                savable.SetNeedToSaveListener(SaveSaveable);
        }

        return existingObject;
    }

    #region NeedToSave

    void SaveSaveable(Object obj)
    {
        // An object already queued in either list is not added again, so several changes before
        // the next Update give one save.
        if (needToSaveSavables.All(target => target.instance != obj) &&
            needToSaveOnMainThreadSavables.All(target => target.instance != obj))
        {
            InstantiatedObject instantiated = instantiatedObjectsList.Find(target => target.instance == obj);

            // An object loaded by name is not tracked, so it is written under its name at once.
            if (instantiated == null)
            {
                SaveObject(obj);
            }

            if (instantiated != null)
            {
                // Written by a background job on the next Update that finds no job running.
                needToSaveSavables.Add(instantiated);
            }
        }
    }

    #endregion

    void SaveUnityObject (Object unityObject)
    {
        int instanceId = unityObject.GetInstanceID ();

        if (instanceId >= 0)
            return;

        InstantiatedObject instantiated = GetInstantiatedObject(unityObject);

        if (instantiated == null)
            return;
        
        SaveObject(unityObject, true, true);
    }

    public void SaveObject (Object targetObject, bool saveInstantiatedOnly = false, bool excludeSavables = true, bool overwrite = true)
    {
        if (targetObject == null)
            return;

        // Called for references with saveInstantiatedOnly set, so objects with non-negative
        // instance IDs are left out.
        if (saveInstantiatedOnly && targetObject.GetInstanceID () >= 0)
            return;

        InstantiatedObject instantiated = instantiatedObjectsList.Find(obj => obj.instance == targetObject);

        if (excludeSavables)
        {
            // An ISavable that was already written is not rewritten when it is only reached as a
            // reference; its own listener saves its changes.
            if (targetObject is ISavable savable && instantiated != null && instantiated.saved)
                return;            
        }

        // The file name is the save ID for a tracked object, for example 7; otherwise the instance
        // ID or the object's name.
        string id = saveInstantiatedOnly ? targetObject.GetInstanceID().ToString() : targetObject.name;

        if (instantiated != null)
            id = instantiated.saveId.ToString();

        string location = SavesPath;
        string fileName = id;

        // With overwrite off, an existing file is kept.
        if (!overwrite && File.Exists(Path.Combine(location, fileName))) return;

        // A tracked object that is being written further up the same save (two objects that refer
        // to each other) is not entered again.
        if (instantiated != null)
        {
            if (instantiated.saving)
                return;
            instantiated.saving = true;
        }

        try
        {
            Save(targetObject, location, fileName);
        }
        finally
        {
            if (instantiated != null)
                instantiated.saving = false;
        }

        // Not set when Save threw, so a later reference pass tries the object again.
        if (instantiated != null)
            instantiated.saved = true;
    }

    /// <summary>
    /// Runs on a worker thread inside SaveJob; writes through the singleton instance with the
    /// target's save ID as file name.
    /// </summary>
    static void SaveObjectThreadSafe (InstantiatedObject instantiated)
    {
        string fileName = instantiated.saveId.ToString();

        try
        {
            Instance.Save(instantiated.instance, SavesPath, fileName);

            if (instantiated != null)
                instantiated.saved = true;
        }
        catch (Exception e)
        {
            // Passed on, so the job fails and its target is saved again on the main thread.
            Debug.LogError(e);
            throw;
        }
    }

    /// <summary>
    /// Exceptions pass to CheckJobs, which logs them.
    /// </summary>
    static void SaveObjectOnMainThread(InstantiatedObject instantiated)
    {        
        string fileName = instantiated.saveId.ToString();

        Instance.Save(instantiated.instance, SavesPath, fileName);

        if (instantiated != null)
            instantiated.saved = true;
    }

    #region Parse

    /// <summary>
    /// Parses the JSON and removes fields whose instanceID or m_FileID numbers do not belong to a
    /// tracked object.
    /// </summary>
    string RemoveUnsupportedObjects (string json)
    {
        JSONObject jsonObject = new JSONObject(json, -2, false, false);

        // First pass: array fields whose elements hold such a reference; one untracked element
        // removes the whole field.
        List<JSONObject> needToRemove = jsonObject.list.FindAll(list => list.list != null &&
            list.list.Find(temp => temp.list != null &&
            temp.list.Exists(i => i.keys != null && i.keys.Count > 0 &&
             (i.keys[0].Equals("instanceID") || i.keys[0].Equals("m_FileID")) &&
             i.IsNumber && !instantiatedObjectsList.Exists(ins => ins.instanceId == (int)i.i)
            )) != null);

        // Second pass: object fields that are themselves a single reference, as in "icon": {
        // "instanceID": -1234 } with -1234 untracked.
        needToRemove.AddRange(jsonObject.list.FindAll(list => list.list != null &&
            list.list.Exists(i => i.IsNumber && i.keys != null && i.keys.Count > 0 &&
            (i.keys[0].Equals("instanceID") || i.keys[0].Equals("m_FileID")) &&
            !instantiatedObjectsList.Exists(ins => ins.instanceId == (int)i.i))));

        foreach (JSONObject objectToRemove in needToRemove)
        {
            // An entry found by both passes is listed twice; the second lookup gives -1 and is
            // skipped.
            int keyIndex = jsonObject.list.IndexOf(objectToRemove);

            if (keyIndex < 0)
                continue;

            jsonObject.list.RemoveAt(keyIndex);
            // keys and list are parallel, so the same index is removed from both.
            jsonObject.keys.RemoveAt(keyIndex);
        }

        json = jsonObject.ToString(true);

        return json;
    }

    string AddFieldReferencesToJson (string json)
    {
        for (int index = 0; index < instantiatedObjectsList.Count; index++)
        {
            InstantiatedObject instance = instantiatedObjectsList[index];

            // For instance ID -1234 this finds every "m_FileID": -1234 in the JSON.
            string fieldString = "\"m_FileID\":\\s*" + instance.instanceId;
            Regex fieldRegex = new Regex(fieldString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            MatchCollection fieldMatches = fieldRegex.Matches(json);

            List<string> foundReferences = new List<string>();

            foreach (Match match in fieldMatches)
            {
                if (!foundReferences.Contains(match.Value))
                {
                    foundReferences.Add(match.Value);
                }
            }

            foreach (string reference in foundReferences)
            {
                // With save ID 7 the match becomes "m_FileID": -1234, followed by "saveManagerID":
                // 7 on the next line.
                string additionalString = ",\n\"saveManagerID\": " + instance.saveId;

                string replacementString = reference + additionalString;

                // The word boundary keeps a longer number that starts with the same digits as it is.
                json = Regex.Replace(json, Regex.Escape(reference) + "\\b", replacementString);
            }
        }

        return json;
    }

    /// <summary>
    /// Replaces internal file references with instanceIDs
    /// </summary>
    string ReplaceFieldReferences (string json)
    {
        foreach (InstantiatedObject instance in instantiatedObjectsList)
        {
            // Finds references tagged with this object's save ID, whatever old instance ID they
            // were written with.
            string fieldString = "\"m_FileID\":\\s*-[0-9]+,\\s*\"saveManagerID\":\\s*" + instance.saveId + "\\b";
            Regex fieldRegex = new Regex(fieldString, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            MatchCollection fieldMatches = fieldRegex.Matches(json);
            List<int> idsInSave = new List<int> ();

            foreach (Match match in fieldMatches)
            {
                // Splitting "m_FileID": -1234,"saveManagerID": 7 on ':' and ',' gives " -1234" at
                // index 1, which TryParse accepts with its leading space.
                string[] contents = match.Value.Split(':', ',');
                
                if (contents.Length > 1)
                {
                    int savedMFileId;
                    if (int.TryParse(contents[1], out savedMFileId))
                    {
                        if (!idsInSave.Contains(savedMFileId))
                            idsInSave.Add(savedMFileId);
                    }
                }
            }

            foreach (int id in idsInSave)
            {
                // Swaps the old number for the current one: with a new instance ID of -5678 the
                // match reads "m_FileID": -5678 and keeps its saveManagerID.
                json = fieldRegex.Replace(json, match => match.Value.Replace(id.ToString(), instance.instanceId.ToString()));
            }
        }

        return json;
    }

    #endregion

    /// <summary>
    /// Marks that CheckJobs may start new saves during this call.
    /// </summary>
    private void Update()
    {
        inUpdate = true;

        CheckJobs();
    }

    private void CheckJobs ()
    {
        // New saves begin only when no background job is still running.
        if (currentSaveJobs.Count == 0)
        {
            // The queues are drained only when CheckJobs is called from Update. inUpdate is
            // cleared on every path, so a call from anywhere else only polls the running jobs.
            if (inUpdate)
            {
                inUpdate = false;

                if (needToSaveOnMainThreadSavables.Count > 0)
                {
                    // Main-thread saves are done one per frame, before any new background jobs
                    // start.
                    InstantiatedObject target = needToSaveOnMainThreadSavables[0];
                    if (target != null)
                    {
                        if (target != null)
                        {
                            try
                            {
                                SaveObjectOnMainThread(target);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e);
                            }
                        }
                    }

                    // Removed even when the save threw, so that object is not tried again until
                    // its listener queues it anew.
                    needToSaveOnMainThreadSavables.Remove(target);
                }
                else
                {
                    inUpdate = false;

                    // Every queued object gets its own job in the same frame.
                    int savablesCount = needToSaveSavables.Count;
                    for (int index = 0; index < savablesCount; index++)
                    {
                        if (needToSaveSavables[index] != null)
                        {
                            // Referenced objects are registered here, on the main thread, so the job
                            // only reads the tracked list and never calls PlayerPrefs.
                            SaveFieldsReferences(needToSaveSavables[index].instance);

                            SaveJob saveJob = new SaveJob
                            {
                                saveTarget = needToSaveSavables[index]
                            };

                            currentSaveJobs.Add(saveJob);
                            Singleton<MyTools.Threads.ThreadsManager>.Instance.AddJob(saveJob);
                        }
                    }

                    // Cleared after all jobs are made; SaveSaveable may queue the same objects
                    // again from here on.
                    needToSaveSavables.Clear();
                }
            }
        }
        else
        {
            inUpdate = false;
            
            // FindAll returns a new list, so removing from currentSaveJobs in the loop does not
            // disturb the enumeration.
            foreach (SaveJob saveJob in currentSaveJobs.FindAll(job => job.IsDone))
            {
                if (!saveJob.successful)
                {
                    // A job that did not finish successfully sends its target to the main-thread
                    // queue.
                    needToSaveOnMainThreadSavables.Add(saveJob.saveTarget);
                }

                currentSaveJobs.Remove(saveJob);
            }
        }
    }

    /// <summary>
    /// As this does not come from Update, it only collects finished jobs; queued saves wait for
    /// Update.
    /// </summary>
    private void OnJobComplete ()
    {
        CheckJobs();
    }

    /// <summary>
    /// Background job that writes one tracked object through SaveObjectThreadSafe.
    /// </summary>
    class SaveJob : MyTools.Threads.ThreadedJob
    {
        public InstantiatedObject saveTarget;

        /// <summary>
        /// Stays false when the write threw, which makes CheckJobs queue the target for a
        /// main-thread save.
        /// </summary>
        public bool successful;
        public Action JobComplete;

        public SaveJob () : base (null, null)
        {
            
        }

        /// <summary>
        /// Runs on a worker thread; a failure is logged and leaves successful false instead of
        /// leaving the thread.
        /// </summary>
        protected override void ThreadFunction()
        {
            if (saveTarget != null)
            {               
                if (saveTarget != null)
                {
                    try
                    {
                        SaveObjectThreadSafe (saveTarget);

                        successful = true;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }

                // Invoke the callback.
                JobComplete?.Invoke();
            }
        }
    }
}
