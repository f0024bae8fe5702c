/*
 * Exercises shared library pieces in the booted scene. These are TextManager localization and its
 * fallbacks, the image cache with its on-disk versions file, the sound manager's playback, fades
 * and play limits, and an FGScrollList wired by hand. Background work such as text retrieval,
 * image downloads and version writes is awaited with Until. Until steps frames with a short real
 * sleep until its condition holds or a thousand tries pass. Sounds are found by name under the
 * "Sounds" object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EnhancedUI;
using SimpleJSON;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using CachedImage = ImageManager.CategoryImage.CachedImage;

public class LibraryTests : SceneTest
{
    [Fact]
    public void L3_Localization()
    {
        // Boot(false) stops before the main menu, so the language can be set before
        // RunUntilMainMenu finishes the start.
        Boot(false);
        Scene.GameLogic.playerLang = "fr";
        Assert.True(Scene.RunUntilMainMenu());
        Until(() => !TextManager.IsRetrieving());   // the boot waits 10 s of game time for the texts, less than a cold server may take
        // The French text is found by key, and 5 and 100 fill its two placeholders.
        Assert.Equal("Convertir 5 gemmes en 100 pièces ?", TextManager.Tr("_POPUP_PURCHASE_SOFT_MESSAGE", "Convert {0} gems into {1} coins?", 5, 100));

        TextManager.LoadText(false, "us", Scene.Config.url_root, 0);
        Until(() => !TextManager.IsRetrieving());
        Assert.Equal("Buy coins", TextManager.Tr("_POPUP_PURCHASE_SOFT_TITLE", "?"));
        // The failed "xx" load leaves the English texts from the "us" load in place.
        TextManager.LoadText(false, "xx", Scene.Config.url_root, 0);   // a language the server lacks: its error page is no text
        Until(() => !TextManager.IsRetrieving());
        Assert.Equal("Buy coins", TextManager.Tr("_POPUP_PURCHASE_SOFT_TITLE", "?"));

        TextManager.SetTextsManually((JSONClass)JSON.Parse("{\"9301\": \"Squid\"}"));
        TextManager.SetTextsManually((JSONClass)JSON.Parse("{\"9301\": \"Octopus\"}"));
        // The second manual set for the same key does not replace the first: "Squid" stays.
        Assert.Equal("Squid", TextManager.Tr(9301));
        Assert.Empty(Errors);
    }

    [Fact]
    public void Tr_falls_back_to_its_default_with_the_arguments_and_a_language_to_English()
    {
        Boot(false);
        // An unknown key falls back to the default format with its arguments, and a null argument
        // prints as "NULL".
        Assert.Equal("Hi NULL, 3", TextManager.Tr("_NOT_A_KEY", "Hi {0}, {1}", null, 3));
        // An unknown numeric key without a default gives "KEY: " plus the number.
        Assert.Equal("KEY: 9302", TextManager.Tr(9302));
        Assert.Equal("none", TextManager.Tr(9302, "none"));
        Assert.Same(TextManager.Language.GERMAN, TextManager.Language.GetLanguageByName("de"));
        Assert.Same(TextManager.Language.SPANISH, TextManager.Language.GetLanguageByName("Spanish"));
        // An unknown name and a null name both resolve to English, as does index 7 below.
        Assert.Same(TextManager.Language.ENGLISH, TextManager.Language.GetLanguageByName("Klingon"));
        Assert.Same(TextManager.Language.ENGLISH, TextManager.Language.GetLanguageByName(null));
        Assert.Same(TextManager.Language.PORTUGUESE, TextManager.Language.GetLanguageByIndex(4));
        Assert.Same(TextManager.Language.ENGLISH, TextManager.Language.GetLanguageByIndex(7));
    }

    [Fact]
    public void L4_Image_cache()
    {
        Boot();
        Scene.Images.DownloadImage("cards", "card_1.png");
        Until(() => Scene.Images.IsDownloadingFinished());
        string folder = Path.Combine(Host.PersistentDataPath, "pictures", "cards");
        Assert.True(File.Exists(Path.Combine(folder, "card_1.png")));
        // The versions file is written in the background, so a fresh manager re-reads it until
        // card_1.png shows version 1.
        Until(() => { ImageVersionManager written = new ImageVersionManager(); written.ReadVersions(); return written.GetImageVersion("cards", "card_1.png") == 1; });

        Reboot();
        // With the image root pointed away from the test server, the load below has to come from
        // the stored file.
        Scene.Config.url_root_image = "http://127.0.0.1:9/nowhere";
        Assert.True(Scene.Images.IsImageStored("cards", "card_1.png"));
        ImageManager.CategoryImage cards = Scene.Images.GetCategory("cards");
        CachedImage image = cards.GetCachedImage("card_1.png");
        Until(() => !image.IsLoading());
        Texture2D texture = image.GetImage();
        Assert.Equal(8, texture.width);

        // Each GetCachedImage call is matched by one Free. There are three gets here, at 319, 324
        // and 327, and three frees. After the first free the image is still held, and after the
        // third the texture is destroyed and a new entry is made.
        Assert.Same(image, cards.GetCachedImage("card_1.png"));
        image.Free();
        Host.Step();
        Assert.Same(image, cards.GetCachedImage("card_1.png"));
        image.Free();
        image.Free();
        Host.Step();
        // Unity's overloaded == reports a destroyed texture as null.
        Assert.True(texture == null);
        Assert.NotSame(image, cards.GetCachedImage("card_1.png"));

        File.WriteAllText(Path.Combine(folder, "old.png"), "old");
        cards.CleanCache(new[] { "card_1.png" });
        // CleanCache keeps only the listed names, so old.png is deleted and card_1.png stays.
        Assert.Equal(new[] { Path.Combine(folder, "card_1.png") }, Directory.GetFiles(folder));
        Assert.Empty(Errors);
    }

    [Fact]
    public void An_image_the_server_lacks_is_neither_stored_nor_versioned()
    {
        Boot();
        Scene.Images.DownloadImage("cards", "card_404.png");
        Until(() => Scene.Images.IsDownloadingFinished());
        // A missing image on the server leaves neither a file nor a stored entry.
        Assert.False(File.Exists(Path.Combine(Host.PersistentDataPath, "pictures", "cards", "card_404.png")));
        Assert.False(Scene.Images.IsImageStored("cards", "card_404.png"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void The_image_versions_file_is_read_back_unless_its_header_is_wrong()
    {
        ImageVersionManager versions = new ImageVersionManager();
        versions.SetImageVersion("cards", "card_1.png", 3);
        versions.WriteVersions();
        ImageVersionManager read = new ImageVersionManager();
        // The write may finish after WriteVersions returns, so the read is retried until version 3
        // appears; an unknown image reads as -1.
        Until(() => { read.ReadVersions(); return read.GetImageVersion("cards", "card_1.png") == 3; });
        Assert.Equal(-1, read.GetImageVersion("cards", "card_2.png"));

        Host.PersistentDataPath = Path.Combine(Host.PersistentDataPath, "other");
        // Writes a versions file by hand in a fresh folder, with the "ImageVersions0" header and
        // one cards entry for card_1.png at version 5.
        using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(Host.PersistentDataPath, "versions.bin"))))
        {
            writer.Write("ImageVersions0");
            writer.Write(1);
            writer.Write("cards");
            writer.Write(1);
            writer.Write("card_1.png");
            writer.Write("card_1.png");
            writer.Write(5);
            writer.Write("png");
        }
        read.ReadVersions();
        // ReadVersions rejects this file, and afterwards even the version 3 read earlier gives -1.
        Assert.Equal(-1, read.GetImageVersion("cards", "card_1.png"));
    }

    [Fact]
    public void L5_Sound()
    {
        Boot();
        Scene.Sound.Play("Bomb");
        Assert.True(Source("Bomb").isPlaying);
        Host.Run(0.2f);
        // The Bomb clip is over within 0.2 seconds.
        Assert.False(Source("Bomb").isPlaying);

        // Looping keeps both tracks playing long enough for the fade to be observed.
        Source("Victory").loop = Source("Tada").loop = true;
        Scene.Sound.PlayMusic("Victory");
        bool faded = false;
        // Cross-fades to Tada over one second and calls back when done.
        Scene.Sound.PlayMusic("Tada", 1f, () => faded = true);
        Assert.True(Source("Tada").isPlaying);
        Host.Run(0.5f);
        // Halfway through, the old track's volume is between 0.3 and 0.7.
        Assert.InRange(Source("Victory").volume, 0.3f, 0.7f);
        Host.Run(0.6f);
        Assert.True(faded);
        Assert.False(Source("Victory").isPlaying);
        Assert.Equal(1f, Source("Tada").volume);
        Scene.Sound.PlayMusic("Tada");   // the music already on plays on
        Host.Step();
        Assert.True(Source("Tada").isPlaying);
        Scene.Sound.Stop("Tada");
        Assert.False(Source("Tada").isPlaying);
        Scene.Sound.Play("Shot");
        Scene.Sound.StopAllAudio();
        Assert.False(Source("Shot").isPlaying);

        Scene.Sound.Reset();   // the Shot still counted until its end
        Host.Run(0.2f);
        for (int i = 0; i < 10; i++)
        {
            Scene.Sound.Play("Nope");
        }
        Scene.Sound.PlayOneShot("Nope");
        Scene.Sound.Play("Bomb");   // the sounds the scene lacks took no place
        Assert.True(Source("Bomb").isPlaying);
        // Ten Play calls and one PlayOneShot of the missing sound give exactly 11 errors of this
        // text, and the missing sound takes no place.
        Assert.Equal(Enumerable.Repeat("Error: FGSoundManager Play - sound not exist in scene  : Nope", 11), Errors);
    }

    [Fact]
    public void A_sound_beyond_its_own_or_the_global_limit_waits_for_earlier_ones_to_end()
    {
        Boot();
        for (int i = 0; i < 8; i++)
        {
            Scene.Sound.Play("Bomb");
        }
        Scene.Sound.Stop("Bomb");
        Scene.Sound.Play("Bomb");
        // The eight earlier Bomb plays still count after Stop, so the ninth waits.
        Assert.False(Source("Bomb").isPlaying);
        for (int i = 0; i < 10; i++)
        {
            Scene.Sound.Play("Boom");
        }
        Scene.Sound.Play("Shot");
        // Ten Boom plays reach the global limit, so Shot cannot start either.
        Assert.False(Source("Shot").isPlaying);

        // After 0.2 seconds the earlier clips have ended and both can play.
        Host.Run(0.2f);
        Scene.Sound.Play("Shot");
        Scene.Sound.Play("Bomb");
        Assert.True(Source("Shot").isPlaying && Source("Bomb").isPlaying);
    }

    [Fact]
    public void L6_Scroll_list()
    {
        Boot();
        GameObject root = new GameObject("List");
        // The hierarchy is built inactive so that no component's Awake runs before the scroller,
        // list and prefab are wired; SetActive(true) then starts them all at once.
        root.SetActive(false);
        ScrollRect scroll = Box("Scroll", root.transform, 400, 300).gameObject.AddComponent<ScrollRect>();
        scroll.horizontal = false;
        scroll.viewport = Box("Viewport", scroll.transform, 400, 300);
        RectTransform content = scroll.content = Box("Content", scroll.viewport, 400, 300);
        content.gameObject.AddComponent<FGScrollListContent>();
        RectTransform row = Box("Row", root.transform, 200, 100);
        row.gameObject.SetActive(false);
        row.gameObject.AddComponent<FGListItem>();
        Box("Name", row, 180, 40).gameObject.AddComponent<Outline>();
        EnhancedScroller scroller = scroll.gameObject.AddComponent<EnhancedScroller>();
        scroller.scrollRect = scroll;
        scroller.listItemContainer = content;
        scroller.listItemPrefab = row.gameObject;
        FGScrollList list = root.AddComponent<FGScrollList>();
        list.listScroller = scroller;
        list.outlineOptimization = true;
        // A persistent listener makes the ScrollRect call OnScrolled on every scroll change.
        UnityEventTools.AddPersistentListener(scroll.onValueChanged, list.OnScrolled);
        root.SetActive(true);
        Host.Step();

        List<Hashtable> rows = new List<Hashtable>();
        for (int i = 0; i < 20; i++)
        {
            rows.Add(new Hashtable { { "name", "Row " + i } });
        }
        list.LoadDataGrid(rows);
        FGListItem[] items = content.GetComponentsInChildren<FGListItem>();
        Assert.Equal(20, items.Length);
        Assert.Equal(items[0].transform.position.y, items[1].transform.position.y);
        // In grid mode two rows share a line: items 0 and 1 have the same y, and item 2 is lower.
        Assert.True(items[2].transform.position.y < items[0].transform.position.y);

        list.LoadData(rows);
        Host.Step();
        items = content.GetComponentsInChildren<FGListItem>();
        Assert.Equal(20, items.Length);
        Assert.Equal("Row 3", items[3].data["name"]);
        FGListItem clicked = null;
        Messenger.AddListener<FGListItem>(FGScrollList.ON_ITEM_CLICK, item => clicked = item);
        Host.Click(items[3].gameObject);
        Assert.Same(items[3], clicked);
        // In list mode the rows stack in one column, sharing x.
        Assert.Equal(items[0].transform.position.x, items[1].transform.position.x);
        InputField jump = new GameObject("Jump").AddComponent<InputField>();
        jump.text = "10";
        // JumpToIndex reads the index from the input field's text, here 10.
        list.JumpToIndex(jump);
        Assert.Equal(10f, list.GetCurrentIndex());
        // Pivots are centred, so the viewport's top is its centre + 150 and item 10's top is its
        // centre + 50. The two must match to one decimal place.
        Assert.Equal(scroll.viewport.position.y + 150, items[10].transform.position.y + 50, 1);

        // Dragging 300 units down scrolls back toward the start. With outlineOptimization on,
        // outlines are off while moving and back on once the list has settled after 4 seconds.
        Host.Drag(items[11].gameObject, items[11].transform.position - new Vector3(0, 300, 0));
        Assert.All(content.GetComponentsInChildren<Outline>(), outline => Assert.False(outline.enabled));
        Host.Run(4f);
        Assert.All(content.GetComponentsInChildren<Outline>(), outline => Assert.True(outline.enabled));
        Assert.True(list.GetCurrentIndex() < 10f);
        Assert.Empty(Errors);
    }

    static AudioSource Source(string name)
    {
        return GameObject.Find("Sounds").transform.Find(name).GetComponent<AudioSource>();
    }

    static RectTransform Box(string name, Transform parent, float width, float height)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        RectTransform box = go.AddComponent<RectTransform>();
        box.sizeDelta = new Vector2(width, height);
        // The world position is set after parenting, so every box is centred at (540, 960)
        // whatever its parent.
        box.position = new Vector3(540, 960, 0);
        return box;
    }

    // Steps frames (each with a millisecond of real time for the background work) until the condition holds.
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 1000 && !condition(); i++)
        {
            Host.Step();
            Thread.Sleep(1);
        }
        // The condition is checked once more, so running out of tries fails the test here rather
        // than passing silently.
        Assert.True(condition());
    }
}
