// The shop scene: CShopSceneMgr with its shop prefab (the master manager, the four page managers with their row
// prefabs, the page selection, the audio and cover managers, the scroll blocker) and the shop's art and sounds.
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
    /// <summary>A direct start (`Shop [package or item]`): Prepare's global part, then the shop opened as song select opens it.</summary>
    public static void OpenShop(string open)
    {
        // The globals are built before the package list and CGlobalMgr.Shop are read below.
        Engine.Build(Globals);
        // A null target opens the package page with no package chosen. Any name that is not a
        // package ID is passed on as an item ID, even if no item has it.
        if (open == null || CSongPackageList.g_packageList.packages.Exists(p => p.packageID == open))
            CGlobalMgr.Shop.loadAndOpenPackage(null, null, null, open);
        else
            CGlobalMgr.Shop.loadAndOpenItem(null, null, null, open);
    }

    static void Shop()
    {
        // The files the shop loads by name from Resources: the background cover, the songs' covers and previews.
        Resources.Register("Shop_Background", Art("Shop_Background"));
        // Every song's cover and preview is registered under its own id, so the shop can load any
        // of them by name.
        foreach (CSongList.SongData song in CSongList.songList.Songs)
        {
            Resources.Register(song.Cover.id, Art(song.Cover.id));
            Resources.Register(song.PreviewAudio.id, Sound(song.PreviewAudio.id, 10f));
        }

        GameObject root = Obj("Shop");
        Obj("Camera", root).AddComponent<Camera>().tag = "MainCamera";
        CShopSetBit setBit = root.AddComponent<CShopSetBit>();
        setBit.m_fx = Sound("bit_count", 0.1f);
        CShopSceneMgr mgr = root.AddComponent<CShopSceneMgr>();
        mgr.setBit = setBit;
        mgr.Premium = Resources.Load<C4_ShopUI_ItemDataScriptableObject>("_shopItemPremium");
        mgr.Exp2 = Resources.Load<C4_ShopUI_ItemDataScriptableObject>("_shopItemExp2");
        mgr.shopPrefab = Engine.Asset(ShopPrefab);
    }

    /// <summary>
    /// The index into this array is the page index. Page uses it for the object name and for the x
    /// offset, the tab loop uses it for tab positions and member names, and scrollers[i] must line
    /// up with it.
    /// </summary>
    static readonly string[] PageNames = { "Package", "Item", "Music", "Bit" };

    static GameObject ShopPrefab()
    {
        GameObject go = Obj("ShopUI");
        var master = go.AddComponent<C4_ShopUI_MasterManager>();
        go.AddComponent<C4_ShopUI_MultiLangManager>();

        GameObject cover = Obj("Cover", go);
        var covers = go.AddComponent<C4_ShopUI_BGCoverManager>();
        covers.currentSpriteRenderer = Obj("Current", cover).AddComponent<SpriteRenderer>();
        covers.oldSpriteRenderer = Obj("Old", cover).AddComponent<SpriteRenderer>();
        var audio = go.AddComponent<C4_Shop_UI_AudioManager>();
        audio.backgroundAudioPlayer = Obj("BGM", go).AddComponent<C4_Shop_UI_AudioPlayer>();
        audio.BGM = Sound("shop_bgm", 60f);

        master.backButton = Button("Back", go, new Vector3(80, 1000, 0));
        master.bitText = Obj("Bits", go, new Vector3(1500, 1000, 0)).AddComponent<TextMesh>();
        master.fragText = Obj("Frags", go, new Vector3(1750, 1000, 0)).AddComponent<TextMesh>();
        master.screenBlackOverlay = Picture(Obj("Black", go), "black");

        // The tabs, their words and light; the pages side by side under one root that slides.
        var tabs = go.AddComponent<C4_ShopUI_PageSelection>();
        GameObject tabRoot = Obj("Tabs", go);
        tabs.movingLight = Picture(Obj("Light", tabRoot, new Vector3(240, 870, 0)), "moving_light").gameObject;
        GameObject pages = Obj("Pages", go);
        tabs.pageRoot = pages;
        var scrollers = new C4_ShopUI_PageScroller[4];
        var scrollBlocker = go.AddComponent<C4_ShopUI_ScrollWhenBlockerHolding>();
        scrollBlocker.pageSelectionScript = tabs;
        // Tabs sit 480 apart from x 240: Package 240, Item 720, Music 1200, Bit 1680. Member names
        // are the lower-cased page name plus a suffix, e.g. "packageOverlay" and "itemWordOn".
        for (int i = 0; i < 4; i++)
        {
            string n = PageNames[i];
            GameObject tab = Obj(n, tabRoot, new Vector3(240 + 480 * i, 830, 0));
            Picture(tab, "tab_" + n.ToLower());
            tab.AddComponent<C4_UI_buttonEvent>();
            tabs.Set(n.ToLower() + "Overlay", tab);
            tabs.Set(n.ToLower() + "WordOn", Word(n + "On", tab));
            tabs.Set(n.ToLower() + "WordOff", Word(n + "Off", tab));
            scrollers[i] = Obj(n + "Scroller", go).AddComponent<C4_ShopUI_PageScroller>();
            scrollers[i].gameObject.AddComponent<BoxCollider2D>();
        }
        // The blocker takes the same array slots that are handed to the matching pages below.
        scrollBlocker.packageScroller = scrollers[0];
        scrollBlocker.itemScroller = scrollers[1];
        scrollBlocker.musicScroller = scrollers[2];
        scrollBlocker.bitScroller = scrollers[3];

        // Pages are 1920 apart under one root: Package 0, Item 1920, Music 3840, Bit 5760.
        var package = Page<C4_ShopUI_PackagePageManager>(pages, 0, scrollers[0]);
        package.songIconPrefab = Engine.Asset(SongIconPrefab);
        package.packagePrefabExcludeSongIcon = Engine.Asset(PackagePrefab);
        var item = Page<C4_ShopUI_ItemPageManager>(pages, 1, scrollers[1]);
        item.itemIconPrefab = Engine.Asset(() => Icon(Obj("ItemIcon")).gameObject);
        item.itemNonIconPrefab = Engine.Asset(ItemPrefab);
        var music = Page<C4_ShopUI_MusicPageManager>(pages, 2, scrollers[2]);
        music.Set("musicPrefab", Engine.Asset(MusicPrefab));
        var bit = Page<C4_ShopUI_BitPageManager>(pages, 3, scrollers[3]);
        bit.bitPrefab = Engine.Asset(BitPrefab);
        master.packageManager = package;
        master.itemManager = item;
        master.musicManager = music;
        master.bitManager = bit;
        return go;
    }

    // A page word, its picture in each language.
    static GameObject Word(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        Picture(go, "word_" + name.ToLower());
        // The enum value is concatenated by its name, so Word("PackageOn") looks for
        // "word_packageon_Chinese", "word_packageon_English" and "word_packageon_Japanese". The
        // language part keeps its capital.
        go.AddComponent<C4_ShopUI_MultiLangSprite>().spriteSet = new[] { C4_ShopUI_MultiLangManager.Language.Chinese,
            C4_ShopUI_MultiLangManager.Language.English, C4_ShopUI_MultiLangManager.Language.Japanese }
            .Select(l => new C4_ShopUI_MultiLangSprite.MultiLangSpriteData { lang = l, sprite = Art("word_" + name.ToLower() + "_" + l) }).ToArray();
        return go;
    }

    /// <summary>
    /// A page is placed at x 1920 * index. Its scroller moves the page's transform, and the page
    /// receives the scroller's GameObject as "scrollerScript".
    /// </summary>
    static T Page<T>(GameObject pages, int index, C4_ShopUI_PageScroller scroller) where T : MonoBehaviour
    {
        GameObject go = Obj(PageNames[index] + "Page", pages, new Vector3(1920 * index, 0, 0));
        scroller.target = go.transform;
        T page = go.AddComponent<T>();
        page.Set("scrollerScript", scroller.gameObject);
        return page;
    }

    static SpriteRenderer Icon(GameObject go)
    {
        go.AddComponent<C4_ShopUI_SongIconSwitchSprite>();
        return go.AddComponent<SpriteRenderer>();
    }

    static TextMesh Label(string name, GameObject parent, Vector3 localPosition)
    {
        return Obj(name, parent, localPosition).AddComponent<TextMesh>();
    }

    // A holder with its button (tapped through its collider).
    static Transform ButtonIn(string holder, string button, GameObject parent, Vector3 localPosition)
    {
        GameObject go = Obj(holder, parent, localPosition);
        Button(button, go, Vector3.zero).gameObject.AddComponent<BoxCollider2D>();
        return go.transform;
    }

    // The buy button and the "owned" mark that replaces it once bought.
    static Transform BuyButton(GameObject parent, Vector3 localPosition)
    {
        Transform holder = ButtonIn("Buy", "Buy", parent, localPosition);
        var buy = holder.gameObject.AddComponent<C4_ShopUI_BuyButtonManager>();
        // This relies on ButtonIn adding the button as the holder's first child. "Owned" is
        // created after it, so index 0 stays the button.
        buy.originalBuyButton = holder.GetChild(0).gameObject;
        buy.ownedBuyButton = Picture(Obj("Owned", holder.gameObject), "owned").gameObject;
        return holder;
    }

    static C4_ShopUI_SetPriceTypeIcon PriceType(GameObject parent, Vector3 localPosition)
    {
        GameObject go = Obj("PriceType", parent, localPosition);
        var icon = go.AddComponent<C4_ShopUI_SetPriceTypeIcon>();
        icon.bitPrefab = Picture(Obj("Bit", go), "bit_icon").gameObject;
        icon.fragSpriteRenderer = Picture(Obj("Frag", go), "frag_icon");
        return icon;
    }

    static GameObject SongIconPrefab()
    {
        GameObject go = Obj("SongIcon");
        Icon(go);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<C4_Shop_UI_AudioPlayer>();
        return go;
    }

    static GameObject PackagePrefab()
    {
        GameObject go = Obj("Package");
        var buttons = go.AddComponent<C4_ShopUI_PackagePrefabButtonsReference>();
        go.AddComponent<C4_ShopUI_PackageHolderManager>().packagePrefabButtonReference = buttons;
        var anim = go.AddComponent<C4_ShopUI_PackagePrefabAnimator>();
        anim.leftTriangle = Picture(Obj("LeftTriangle", go, new Vector3(37, 0, 0)), "left_triangle").gameObject;
        anim.namePriceHolder = Obj("NamePrice", go, new Vector3(444, 0, 0));
        buttons.nameSprite = Picture(Obj("Name", anim.namePriceHolder), "package_name");
        buttons.nameTextMesh = Label("NameText", anim.namePriceHolder, Vector3.zero);
        buttons.priceString = Label("Price", anim.namePriceHolder, new Vector3(0, -60, 0));
        anim.bottomWhiteLine = Picture(Obj("BottomLine", go, new Vector3(0, -138, 0)), "white_line").gameObject;
        buttons.buyButtonHolder = BuyButton(go, new Vector3(700, -72, 0));
        // Detail and its Back share one position, (850, -72).
        buttons.detailButtonHolder = ButtonIn("Detail", "Detail", go, new Vector3(850, -72, 0));
        buttons.detailButtonBackHolder = ButtonIn("DetailBack", "Back", go, new Vector3(850, -72, 0));
        anim.buyButton = buttons.buyButtonHolder.gameObject;
        anim.detailButton = buttons.detailButtonHolder.gameObject;
        anim.detailBackButton = buttons.detailButtonBackHolder.gameObject;
        anim.threeVerticleLight = Enumerable.Range(0, 3).Select(i => Picture(Obj("Light" + i, go), "vertical_light")).ToArray();
        // The chained assignment puts one and the same array into both fields, so both scripts see
        // the same four renderers.
        buttons.songNames = anim.fourSongNameSprite = Enumerable.Range(0, 4).Select(i => Obj("SongName" + i, go).AddComponent<SpriteRenderer>()).ToArray();
        return go;
    }

    static GameObject ItemPrefab()
    {
        GameObject go = Obj("Item");
        var buttons = go.AddComponent<C4_ShopUI_ItemPrefabButtonsReference>();
        var anim = go.AddComponent<C4_ShopUI_ItemPrefabAnimator>();
        Label("Name", go, new Vector3(-500, 60, 0)).gameObject.AddComponent<C4_ShopUI_ItemPage_SetItemName>();
        PriceType(go, new Vector3(-500, -60, 0));
        Label("Price", go, new Vector3(-450, -60, 0)).gameObject.AddComponent<C4_ShopUI_ItemPage_SetItemPrice>();
        anim.previewDescriptionText = Label("Preview", go, new Vector3(0, 0, 0));
        anim.previewDescriptionText.gameObject.AddComponent<C4_ShopUI_ItemPage_SetItemPreviewDescription>();
        anim.detailDescriptionText = Label("DetailText", go, new Vector3(-300, -200, 0));
        anim.detailDescriptionText.gameObject.AddComponent<MeshRenderer>();
        anim.detailDescriptionSprite = Obj("DetailSprite", go, new Vector3(-300, -200, 0)).AddComponent<SpriteRenderer>();
        anim.bottomWhiteLine = Picture(Obj("BottomLine", go, new Vector3(0, -138, 0)), "white_line").gameObject;
        buttons.buyButtonHolder = BuyButton(go, new Vector3(700, -72, 0));
        buttons.detailButtonHolder = ButtonIn("Detail", "Detail", go, new Vector3(850, -72, 0));
        buttons.detailButtonBackHolder = ButtonIn("DetailBack", "Back", go, new Vector3(850, -72, 0));
        anim.buyButton = buttons.buyButtonHolder.gameObject;
        anim.detailButton = buttons.detailButtonHolder.gameObject;
        anim.detailBackButton = buttons.detailButtonBackHolder.gameObject;
        return go;
    }

    static GameObject MusicPrefab()
    {
        GameObject go = Obj("Music");
        var holder = go.AddComponent<C4_ShopUI_MusicHolderManager>();
        holder.musicPrefabbuttonsRef = go.AddComponent<C4_ShopUI_MusicPrefabButtonReference>();
        GameObject icon = Obj("Icon", go, new Vector3(-811, 0, -5));
        Icon(icon);
        icon.AddComponent<BoxCollider2D>();
        icon.AddComponent<C4_Shop_UI_AudioPlayer>();
        holder.setNameTextMeshScript = Label("Name", go, new Vector3(-500, 60, 0)).gameObject.AddComponent<C4_ShopUI_SetNameTextMesh>();
        holder.setNameSpriteScript = Obj("NameSprite", go, new Vector3(-500, 60, 0)).AddComponent<C4_ShopUI_SetNameSprite>();
        holder.setPriceTypeIconScript = PriceType(go, new Vector3(-500, -60, 0));
        holder.setPriceStringScript = Label("Price", go, new Vector3(-450, -60, 0)).gameObject.AddComponent<C4_ShopUI_SetPriceString>();
        GameObject levels = Obj("Levels", go, new Vector3(0, -60, 0));
        holder.musicLevelController = levels.AddComponent<C4_ShopUI_MusicLevelController>();
        // Each level name is used as the object name, the label text and the key given to the
        // level controller.
        foreach (string level in new[] { "casual", "normal", "hard", "mega", "giga" })
        {
            GameObject l = Obj(level, levels);
            var control = l.AddComponent<C4_ShopUI_MusicLevelPrefabControl>();
            control.BGWhite = Picture(Obj("BG", l), "level_bg");
            control.arrow = Picture(Obj("Arrow", l), "level_arrow");
            control.lockIcon = Picture(Obj("Lock", l), "level_lock");
            control.levelText = Label("Level", l, Vector3.zero);
            control.levelText.text = level;
            holder.musicLevelController.Set(level, control);
        }
        // Music rows get only a buy button, with no detail or back buttons.
        holder.musicPrefabbuttonsRef.buyButtonHolder = BuyButton(go, new Vector3(700, -72, 0));
        return go;
    }

    static GameObject BitPrefab()
    {
        GameObject go = Obj("Bit");
        var buttons = go.AddComponent<C4_ShopUI_BitPrefabButtonsReference>();
        Label("Name", go, new Vector3(-500, 0, 0)).gameObject.AddComponent<C4_ShopUI_BitPage_SetBitName>();
        Label("Price", go, new Vector3(300, 0, 0)).gameObject.AddComponent<C4_ShopUI_BitPage_SetBitPrice>();
        buttons.buyButtonHolder = BuyButton(go, new Vector3(700, 0, 0));
        return go;
    }
}
