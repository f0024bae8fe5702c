using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/** @brief ImageManager allow to store dynamic URL image from Caroussel
 *  ImageManager can convert a url, to the corresponding image, or the stored version of this image if exist.
 *  Please set LocalPictureRelativePath before launching the app
 */
public class ImageManager : MonoBehaviour
{
    /**
	 * Record version of images stored on device
	 */
    private ImageVersionManager versionManager = new ImageVersionManager();

    // Version of images reflecting server's version
    // Stores category+"/"+imageName as an index for performance purposes
    private Dictionary<string, int> versionByImageFromServer = new Dictionary<string, int>();

    /** Trim all to keep shape while fitting in GUI */
    public bool autoTrim;

    /** LocalPictureRelativePath is the local storage directory path from Application.persistantDataLocation */
    public string LocalPictureRelativePath = "pictures";
    private string picturePath;

    public bool UseGameManagerNetworkURL = true;

    /** Each category is used to gather all images from the same "place".
	 * A Carousel can therefore be considered a category, and a type of items can also be used as a category
	 * as deals and promotions.
	 */
    private Dictionary<string, CategoryImage> categories = new Dictionary<string, CategoryImage>();

    // Concurrently running threads management
    private int nbThreadsMax = 8;
    private int currentThreadsCount;
    private object threadCounterLock = new object();

    // Store the currently being loaded images
    private Queue<CategoryImage.CachedImage> imagesToLoadQueue = new Queue<CategoryImage.CachedImage>();

    // Store the currently being pre downloaded images
    private Queue<CategoryImage.CachedImage> preDownloadingQueue = new Queue<CategoryImage.CachedImage>();

    // List of images whose reference count is at 0
    private HashSet<CategoryImage.CachedImage> imagesToCheckGC = new HashSet<CategoryImage.CachedImage>();

    public ImageManager()
    {
        categories = new Dictionary<string, CategoryImage>();
    }

    void Awake()
    {

        // This is computed before the singleton check, and CategoryImage builds its paths from it.
        // It must be set before any category is created.
        picturePath = Application.persistentDataPath + "/" + LocalPictureRelativePath;
        if (instance != null && instance != this)
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }
        else
        {
            _instance = this;
        }
        // DontDestroyOnLoad only applies to root objects, so a nested manager is left to its
        // parent's lifetime.
        if (this.transform.root == this.transform)
            DontDestroyOnLoad(gameObject);
        // Local versions must be loaded before any CachedImage compares them with the server
        // versions.
        ReadVersions();
    }

    void Start()
    {
        if (GameLogicManager.Instance == null)
        {
            Debug.LogWarning("[ImageManager] No GameManager instance set.");
            return;
        }
    }

    void LateUpdate()
    {
        // Destruction is deferred to the end of the frame. An image that is freed and then
        // requested again in the same frame gets its reference back and survives the check.
        if (imagesToCheckGC.Count > 0)
        {
            List<CategoryImage.CachedImage> toDestroy = new List<CategoryImage.CachedImage>();
            foreach (CategoryImage.CachedImage cachedImage in imagesToCheckGC)
            {
                // Only images still at zero references are destroyed. The set is cleared either
                // way, so a later Free has to add the image again.
                if (cachedImage.GetReferencesCount() <= 0)
                {
                    toDestroy.Add(cachedImage);
                }
            }

            foreach (CategoryImage.CachedImage cachedImage in toDestroy)
            {
                cachedImage.InternalDestroy();
            }
            imagesToCheckGC.Clear();
        }

    }

    //@brief Maximum running thread at any time
    public int GetMaxThreads()
    {
        return nbThreadsMax;
    }

    //@brief Maximum running thread at any time
    public void SetMaxThreads(int maxThreadsCount)
    {
        // Negative values clamp to 0. At 0, no loader ever starts and every image waits in
        // imagesToLoadQueue.
        nbThreadsMax = Mathf.Max(0, maxThreadsCount);
    }

    //Starts a download but does not store the actual object
    //Used to fill the cache
    public void DownloadImage(string categoryName, string fileName, int version = 1, string format = "png", string customURL = null)
    {
        if (IsImageStored(categoryName, fileName, format)) return;
        // This creates the image with one reference or adds one to the existing image. That
        // reference is held by the queue and released in IsDownloadingFinished.
        CategoryImage.CachedImage cachedImage = GetCategory(categoryName).GetCachedImage(fileName, version, format, customURL);
        preDownloadingQueue.Enqueue(cachedImage);
    }

    // Be careful as this is a call performed in a coroutine. Monitor the number of queued pre downloads
    public bool IsDownloadingFinished()
    {
        // Only the head of the queue is checked. The method returns false at the first image still
        // loading, and finished images are freed and dropped in order. It is meant to be polled
        // once per frame from a coroutine.
        while (preDownloadingQueue.Count > 0)
        {
            CategoryImage.CachedImage image = preDownloadingQueue.Peek();
            if (image.IsLoading()) return false;
            else
            {
                // Be excessively certain it gets freed
                image.Free();
                preDownloadingQueue.Dequeue();
            }
        }
        return true;
    }

    /** @brief Returns the version of image stored locally */
    public int GetImageVersion(string categoryName, string fileName)
    {
        return versionManager.GetImageVersion(categoryName, fileName);
    }

    /** @brief Sets the version of image stored locally */
    public void SetImageVersion(string categoryName, string fileName, int newVersion, string format = "png")
    {
        versionManager.SetImageVersion(categoryName, fileName, newVersion, format);
    }

    /** @brief Returns the version of image from the server */
    public int GetImageServerVersion(string categoryName, string fileName)
    {
        string key = categoryName + "/" + fileName;
        // An unknown image counts as server version 1. CachedImage treats 1 as "no override".
        return versionByImageFromServer.ContainsKey(key) ? versionByImageFromServer[key] : 1;
    }

    public bool IsImageStored(string categoryName, string fileName, string format = "png")
    {
        // A name without exactly one dot gets the format appended. "banner" becomes "banner.png"
        // and "a.b.c" becomes "a.b.c.png". Versions are looked up under that name.
        string[] parsedFilename = fileName.Split('.');
        if (parsedFilename.Length != 2)
            fileName = fileName + "." + format;

        // The local version is -1 when never stored, so an image missing on disk never counts as
        // stored. Any difference counts as not stored, including a local version newer than the
        // server's.
        if (instance.GetImageServerVersion(categoryName, fileName) != GetInstance().GetImageVersion(categoryName, fileName)) return false;
        return true;
    }

    /** @brief Sets the version of image from the server */
    public void SetImageServerVersion(string categoryName, string fileName, int version)
    {
        string key = categoryName + "/" + fileName;
        versionByImageFromServer[key] = version;
    }
    public void LoadServerVersion(object datas)
    {
        Debug.Log("[ImageManager] LoadServerVersion");
        // The data must be an ArrayList of Hashtables, each with "category", "name" and "version".
        // Anything else throws on the cast.
        foreach (object o in ((ArrayList)datas))
        {
            var image = (Hashtable)o;
            SetImageServerVersion(image.getString("category"), image.getString("name"), image.getInt("version"));
        }
    }

    private void ReadVersions()
    {
        versionManager.ReadVersions();
    }

    public void WriteVersions()
    {
        versionManager.WriteVersions(); ;
    }

    public void FreeCachedImage(string categoryName, string ID)
    {
        GetCategory(categoryName).FreeCachedImage(ID);
    }

    public Texture2D GetImage(string categoryName, string fileName, int version, string format = "png", string customURL = null)
    {
        // Each call adds a reference, or creates the image with one. The caller must call
        // FreeCachedImage once per call. The texture may still be null while the load runs.
        return GetCategory(categoryName).GetCachedImage(fileName, version, format, customURL).GetImage();
    }

    public CategoryImage GetCategory(string categoryName)
    {
        CategoryImage result;
        // A category is created on first use, which also creates its directory on disk.
        if (!categories.TryGetValue(categoryName, out result))
        {
            result = new CategoryImage(categoryName);
            categories.Add(categoryName, result);
        }
        return result;
    }

    public int GetCategoryCount()
    {
        return categories.Count;
    }

    private static ImageManager _instance;
    public static ImageManager instance
    {
        get
        {
            return _instance;
        }
    }

    public static ImageManager GetInstance()
    {
        return instance;
    }

    public class CategoryImage
    {
        private Dictionary<string, CachedImage> images;    // images stored in memory
        private string categoryName;

        public CategoryImage(string categoryName)
        {
            this.categoryName = categoryName;
            this.images = new Dictionary<string, CachedImage>();
            // This goes through the ImageManager singleton, so the manager's Awake must already
            // have run.
            if (!Directory.Exists(GetLocalURL()))
            {
                Directory.CreateDirectory(GetLocalURL());
            }
        }

        public string GetLocalURL()
        {
            return ImageManager.GetInstance().picturePath + "/" + categoryName;
        }

        public string GetNetworkURL()
        {
            return GameLogicManager.Instance.config.url_root_image + "/" + categoryName;
        }

        public string GetCategoryName()
        {
            return categoryName;
        }

        public CachedImage GetCachedImage(string fileName, int version = 1, string format = "png", string customURL = null, bool ignoreFailedToDownload = false)
        {
            CachedImage image;

            // A higher requested version replaces the entry with a new image holding one
            // reference. The old image is not freed here, and its holders keep it until they call
            // Free.
            if (!images.TryGetValue(fileName, out image) || image.GetVersion() < version)
            {
                image = new CachedImage(this, fileName, version, format, customURL, ignoreFailedToDownload);
                if (images.ContainsKey(fileName))
                {
                    images.Remove(fileName);
                }
                images.Add(fileName, image);
            }
            else
            {
                image.InternalIncrementReferences();
            }

            if (image == null)
            {
                Debug.Log("CachedImage is null !");
            }

            return image;
        }

        public void FreeCachedImage(CachedImage cachedImageToFree)
        {
            cachedImageToFree.Free();
        }

        public void FreeCachedImage(string ID)
        {
            CachedImage cachedImage;
            if (images.TryGetValue(ID, out cachedImage))
            {
                cachedImage.Free();
            }
        }

        /// <summary>
        /// Matching is by exact, case-sensitive file name. A null whitelist deletes every file in
        /// the category directory.
        /// </summary>
        public void CleanCache(string[] whiteList)
        {
            // We'll delete every file not listed in the whitelist
            string[] files = Directory.GetFiles(GetLocalURL());
            foreach (string filePath in files)
            {
                string fileName = Path.GetFileName(filePath);
                bool isWhiteListed = false;
                if (whiteList != null)
                {
                    foreach (string whiteListedFilename in whiteList)
                    {
                        if (fileName.Equals(whiteListedFilename))
                        {
                            isWhiteListed = true;
                            break;
                        }
                    }
                }
                if (!isWhiteListed)
                {
                    File.Delete(filePath);
                }
            }
        }

        private void RemoveCachedImage(string id)
        {
            images.Remove(id);
        }

        // CachedImage represent one downloaded image from Caroussel web service.
        // both Carousel and the image have a version number that must be match in order for the cache to register the image as stored
        public class CachedImage
        {
            private CategoryImage category;
            private int refCounts;    // the number of CarouselItem that use this object
            private string fileName;   // Image name
            private int version;   // Version of this one
            private string format;
            private byte[] rawImage;

            private Texture2D image;

            private CachedImageThreadLoader loader;
            private bool loadInProgress = false;
            private IEnumerator currentCoroutineWaitForThread;

            public string customURL;
            private bool destroying;
            private bool ignoreFailedToDownload;

            public CachedImage(CategoryImage category, string fileName,
                int version, string format,
                string customURL = null, bool ignoreFailedToDownload = false)
            {
                this.category = category;
                this.fileName = fileName;
                this.version = version;
                this.format = format;
                this.customURL = customURL;
                this.ignoreFailedToDownload = ignoreFailedToDownload;

                // A new image starts with one reference, owned by whoever requested it.
                refCounts = 1;

                // If order in server is lass than the version requiered by game logic :
                // - upgrade order to server order
                int imageServerVersion = ImageManager.instance.GetImageServerVersion(category.categoryName, fileName);
                // Any server version above 1 replaces the requested version, whether it is higher
                // or lower.
                if (imageServerVersion > 1)
                    this.version = imageServerVersion;

                // Loading starts as soon as the image is created, before the caller receives it.
                LoadImage();
            }

            private void LoadImage()
            {
                loadInProgress = true;
                // the loading process is a bit laborious, it is splitted in two parts :
                // - the file check may take a while, we do that in background (in another thread)
                // - when loaded, the file can only be accessed in the main thread, so we wait until the thread state end of the file check (CoroutineWaitForThreadReady)
                // then, we finish to process the image loading (process a CachedImageThreadLoader request) on the main thread ;

                ImageManager.instance.StartCoroutine(currentCoroutineWaitForThread = CoroutineWaitForThreadReady()); // run coroutine in gameobject manager (unity monobehaviour)
            }

            public void ForceSave(byte[] datas)
            {
                File.WriteAllBytes(GetLocalURL(), datas);
            }

            #region YIELD INSTRUCTIONS
            public int GetReferencesCount()
            {
                return refCounts;
            }

            IEnumerator CoroutineWaitForThreadReady()
            {
                // Enqueue self for future processing and start loading was done from cache ;
                bool inqueue = false;
                bool aquiredThread = false;

                // Loader slots are handed out first come, first served through imagesToLoadQueue.
                // An image may start only when it is at the head of the queue, or when the queue
                // is empty and a slot is free.
                while (!aquiredThread) // check until we are allowed to aquire a thread
                {
                    // In destroy mode we need to cut the loading of this texture
                    // We have to check if the loading process has already begun..
                    if (destroying)
                    {
                        // If we are still peeking in the queue, prob never in anycase..
                        if (inqueue)
                        {
                            // A destroyed image still in the queue is removed only once it reaches
                            // the head. Until then it stays there and blocks the images queued
                            // behind it.
                            if (ImageManager.instance.imagesToLoadQueue.Peek() == this)
                            {
                                ImageManager.instance.imagesToLoadQueue.Dequeue();
                                ImageManager.instance.StopCoroutine(currentCoroutineWaitForThread);
                                currentCoroutineWaitForThread = null;   // released -eligible for auto destroy, aborting request with no result
                            }
                        }
                        // If we are not in queue, we poll every frame -see the else on inqueue later-
                        // And since we are destroying, we are not yet in, so we are sooner or later in, and must be aborted -> to escape the yield
                        else
                        {
                            ImageManager.instance.StopCoroutine(currentCoroutineWaitForThread);
                            currentCoroutineWaitForThread = null;
                        }
                    }
                    else
                    {
                        // currentThreadsCount is also decremented by a finishing or aborted loader
                        // under this lock.
                        lock (ImageManager.instance.threadCounterLock)
                        {
                            // If we can run a thread, we need to make sure we are first in queue
                            // Not the else is when we in during first frame, just when loading process begins
                            if (ImageManager.instance.currentThreadsCount < ImageManager.instance.nbThreadsMax)
                            {
                                if (ImageManager.instance.imagesToLoadQueue.Count > 0)
                                {
                                    // If we are already the first in queue, aquire thread and dequeue ourselves
                                    if (inqueue && (ImageManager.instance.imagesToLoadQueue.Peek() == this))
                                    {
                                        aquiredThread = true;
                                        ImageManager.instance.imagesToLoadQueue.Dequeue();
                                        loader = new CachedImageThreadLoader(ImageManager.GetInstance(), this);
                                        loader.start();
                                        ImageManager.instance.currentThreadsCount += 1;
                                    }
                                    // Here is when we are not first in queue. If we are not in, enqueue ourselves
                                    else if (!inqueue)
                                    {
                                        ImageManager.instance.imagesToLoadQueue.Enqueue(this);
                                        inqueue = true;
                                    }
                                }
                                // Here we are not in queue, and the queue empty
                                else
                                {
                                    aquiredThread = true;
                                    loader = new CachedImageThreadLoader(ImageManager.GetInstance(), this);
                                    loader.start();
                                    ImageManager.instance.currentThreadsCount += 1;
                                }
                            }
                            // here we cant aqcquire a thread, so we wait -the else-, but we signify we are in queue, if we werent already
                            else if (!inqueue)
                            {
                                ImageManager.instance.imagesToLoadQueue.Enqueue(this);
                                inqueue = true;
                            }
                        }
                    }

                    if (!aquiredThread) // restart loop until aquired thread
                    {
                        yield return 0;
                    }
                }
            }
            #endregion

            IEnumerator StartLoadRequest()
            {
                UnityEngine.Networking.UnityWebRequest request = new UnityEngine.Networking.UnityWebRequest(GetNetworkURL());
                UnityEngine.Networking.DownloadHandlerTexture textureDownloadHandler = new UnityEngine.Networking.DownloadHandlerTexture(true);
                request.downloadHandler = textureDownloadHandler;

                yield return request.Send();

                if (request.error == null)
                {
                    image = textureDownloadHandler.texture;
                    // An ARGB32 texture is recorded as png, and any other format as jpg.
                    format = image.format == TextureFormat.ARGB32 ? "png" : "jpg";
                    ImageManager.GetInstance().SetImageVersion(GetCategory().GetCategoryName(), GetFilename(), version, format);
                }

                loadInProgress = false;
            }

					
			public string GetLocalURL()
            {
                return category.GetLocalURL() + "/" + fileName;
            }
			
            public string GetNetworkURL()
            {
                // A custom root still gets the category as a path segment: "root" with category
                // "c" gives "root/c/file.png".
                if (!String.IsNullOrEmpty(customURL))
                    return customURL + "/" + category.GetCategoryName() + "/" + fileName;
                else
                    return category.GetNetworkURL() + "/" + fileName;
            }
			
            public Texture2D GetImage()
            {
                // Raw bytes are decoded lazily on the main thread. If LoadImage fails, rawImage is
                // kept, so the next call retries the decoding.
                if (rawImage != null)
                {
                    if (image != null)
                        DestroyImmediate(image);   // the texture of an earlier failed decoding
                    // The 2x2 size is a placeholder that LoadImage replaces with the real
                    // dimensions. The alpha-capable format is used only for png.
                    if (format.ToUpper().Equals("PNG"))
                        image = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    else
                        image = new Texture2D(2, 2, TextureFormat.RGB24, false);

                    image.wrapMode = TextureWrapMode.Clamp;
                    image.filterMode = UnityEngine.FilterMode.Bilinear;
                    image.anisoLevel = 1;

                    if (image.LoadImage(rawImage))
                    {
                        rawImage = null;
                        // Trimming happens only after a successful decoding and replaces the
                        // texture.
                        if (ImageManager.instance.autoTrim)
                        {
                            Trim();
                        }
                    }
                }
                if (image == null)
                    Debug.LogError("image is null !");
                return image;
            }

            public Texture2D GetImageReadable()
            {
                if (image == null)
                {
                    Debug.LogError("image is null !");
                    return null;
                }

                Texture2D newtexture;
                // The image goes through a temporary RenderTexture so the copy is CPU-readable
                // whatever the source settings. The caller owns the returned texture.
                RenderTexture tmp = RenderTexture.GetTemporary(image.width, image.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
                Graphics.Blit(image, tmp);

                RenderTexture previous = RenderTexture.active;
                RenderTexture.active = tmp;
                newtexture = new Texture2D(image.width, image.height);
                newtexture.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
                newtexture.Apply();

                // The previous active target is restored, and the temporary texture is released
                // before returning.
                RenderTexture.active = previous;
                RenderTexture.ReleaseTemporary(tmp);

                return newtexture;
            }

            private void Trim()
            {
                image = ImageUtils.CreateTrimed(image);
            }

            public CategoryImage GetCategory()
            {
                return this.category;
            }

            public string GetFilename()
            {
                return this.fileName;
            }

            public int GetVersion()
            {
                return this.version;
            }

            public bool IsLoading()
            {
                return loadInProgress;
            }

            public bool IsLoaded()
            {
                // A failed download leaves both fields null, so the image reports neither loading
                // nor loaded.
                return !IsLoading() && (image != null || rawImage != null);
            }

            public void InternalIncrementReferences()
            {
                ++refCounts;
            }

            private class CachedImageThreadLoader : FGAsyncTask
            {
                enum ImageLoaderThreadState
                {
                    LOAD_FROM_DISK,
                    LOAD_FROM_DISK_FINISHED,
                    LOAD_FROM_WEB,
                    LOAD_FROM_WEB_FINISHED,
                    DONE
                }

                /**
				 * Cached image
				 */
                private CachedImage cachedImage;

                /**
				 * If not null, means the image has been loaded from disk
				 */
                private byte[] imageDataFromDisk;

                /**
				 * Param for web request
				 */
                private WWW pictureRequest;

                /**
				 * State of the processing
				 */
                private ImageLoaderThreadState currentLoadingState;


                public CachedImageThreadLoader(MonoBehaviour executor, CachedImage cachedImage)
                    : base(executor)
                {
                    this.cachedImage = cachedImage;
                }

                protected override void OnAbort()
                {
                    // DONE makes the OnMainThread loop exit on its next check.
                    this.currentLoadingState = ImageLoaderThreadState.DONE; //to stop the thread
                    if (this.pictureRequest != null)
                        this.pictureRequest.Dispose();

                    cachedImage.loader = null;
                    cachedImage.loadInProgress = false;
                    cachedImage.rawImage = null;
                    cachedImage.image = null;
                    lock (ImageManager.instance.threadCounterLock)
                    {
                        // The counter is clamped at zero, so an extra decrement cannot make it
                        // negative and grant more slots than nbThreadsMax.
                        ImageManager.instance.currentThreadsCount = System.Math.Max(0, ImageManager.instance.currentThreadsCount - 1);
                    }
                }

                /**
				 * Load from hard disk
				 */
                protected override void AsyncThread()
                {
                    // The state is set only after the disk read returns. Until then the
                    // main-thread loop stays in the default case and yields each frame.
                    LoadFromHardDisk();
                    currentLoadingState = ImageLoaderThreadState.LOAD_FROM_DISK_FINISHED;
                }

                /**
				 * Manage image's loading process
				 */
                protected override IEnumerator OnMainThread()
                {
                    while (currentLoadingState != ImageLoaderThreadState.DONE)
                    {
                        switch (currentLoadingState)
                        {
                            case ImageLoaderThreadState.LOAD_FROM_DISK_FINISHED:
                                // No data from disk, because the file is missing, unreadable or
                                // too old, falls back to a web download.
                                if (imageDataFromDisk == null)
                                {
                                    this.currentLoadingState = ImageLoaderThreadState.LOAD_FROM_WEB;

                                    this.pictureRequest = new WWW(cachedImage.GetNetworkURL());
                                    this.pictureRequest.threadPriority = ThreadPriority.Low;
                                }
                                else
                                {
                                    //Must be used if automatic format detection does not work since it would lead to erasure of asset extension
                                    cachedImage.format = cachedImage.fileName.ToUpper().EndsWith(".PNG") ? "png" : "jpg";
                                    cachedImage.rawImage = imageDataFromDisk;
                                    this.currentLoadingState = ImageLoaderThreadState.DONE;
                                }
                                break;

                            case ImageLoaderThreadState.LOAD_FROM_WEB:

                                yield return pictureRequest;

                                this.currentLoadingState = ImageLoaderThreadState.LOAD_FROM_WEB_FINISHED;
                                break;

                            case ImageLoaderThreadState.LOAD_FROM_WEB_FINISHED:
                                // On a web error, rawImage stays null and no version is recorded,
                                // so the image still counts as not stored.
                                if (String.IsNullOrEmpty(pictureRequest.error))
                                {
                                    cachedImage.rawImage = this.pictureRequest.bytes;
                                    //Must be used if automatic format detection does not work since it would lead to erasure of asset extension
                                    cachedImage.format = cachedImage.fileName.ToUpper().EndsWith(".PNG") ? "png" : "jpg";
                                    StoreImageInHardDisk(cachedImage.rawImage);
                                }
                                this.pictureRequest.Dispose();

                                this.currentLoadingState = ImageLoaderThreadState.DONE;
                                break;

                            default:
                                yield return 0;
                                break;
                        }
                    }
                    // Clearing these before releasing the slot lets IsDownloadingFinished see the
                    // image as finished.
                    cachedImage.loader = null;
                    cachedImage.loadInProgress = false;

                    lock (ImageManager.instance.threadCounterLock)
                    {
                        ImageManager.instance.currentThreadsCount = System.Math.Max(0, ImageManager.instance.currentThreadsCount - 1);
                    }
                }

                void LoadFromHardDisk()
                {
                    try
                    {
                        String fileName = cachedImage.GetFilename();
                        int availableVersion = ImageManager.GetInstance().GetImageVersion(cachedImage.GetCategory().GetCategoryName(), fileName);
                        // The disk copy is used only when its recorded version meets the required
                        // one. A read error counts the same as a missing file.
                        if (availableVersion >= cachedImage.version)
                        {
                            imageDataFromDisk = File.ReadAllBytes(cachedImage.GetLocalURL());
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                void StoreImageInHardDisk(byte[] rawImage)
                {
                    try
                    {
                        // The version is recorded and persisted only after the file write
                        // succeeds. A failure leaves the old version, so the image is downloaded
                        // again later.
                        File.WriteAllBytes(cachedImage.GetLocalURL(), rawImage);
                        ImageManager.GetInstance().SetImageVersion(cachedImage.GetCategory().GetCategoryName(), cachedImage.GetFilename(), cachedImage.version, cachedImage.format);
                        ImageManager.GetInstance().WriteVersions();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            public void Free()
            {
                refCounts--;
                // References never go below zero. Reaching zero does not destroy the image;
                // LateUpdate decides at the end of the frame.
                refCounts = Mathf.Max(0, refCounts);

                // Add image to GC list
                ImageManager.instance.imagesToCheckGC.Add(this);
            }

            public void InternalDestroy()
            {
                destroying = true;
                if (loader != null)
                {
                    // Aborting releases the loader's slot and clears any partial data.
                    loader.Abort();
                }

                if (image != null)
                {
                    DestroyImmediate(image);
                }
                rawImage = null;
                // GetCachedImage may already have replaced this image with a newer version.
                // Removing by name alone would drop that newer entry.
                if (category.images.TryGetValue(fileName, out CachedImage cached) && cached == this)   // not a newer version's entry
                    category.RemoveCachedImage(fileName);
            }
        }
    }
}
