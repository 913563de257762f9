// GameScene: the dungeon, battles, events and windows, built from the game's classes.
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using static DarkBloodPlay.Build;
using UIButton = UnityEngine.UI.Button;

namespace DarkBloodPlay
{
    static partial class Scenes
    {
        static void GameScene()
        {
            // --- objects the scripts find by name, in the order they wake up
            Sound();
            SceneFadeManager fade = Fade();

            GameObject data = Obj("GameData");
            GrowthTypeStatus growth = data.AddComponent<GrowthTypeStatus>();
            data.AddComponent<StageDataStatus>();
            data.AddComponent<MonsterStatus>();
            data.AddComponent<ItemStatus>();
            data.AddComponent<EquipStatus>();
            ItemLoad itemLoad = data.AddComponent<ItemLoad>();
            EquipLoad equipLoad = data.AddComponent<EquipLoad>();
            data.AddComponent<PlayerData>();

            GameObject canvasGame = Obj("CanvasGame");
            Image fadeWindow = Img("FadeWindow", canvasGame);
            fadeWindow.color = Color.clear;
            fadeWindow.gameObject.AddComponent<FadeWindowController>();

            GameObject ui = Obj("CanvasUI");
            Image background = Img("BackGround", ui);
            GameObject mainWindow = Img("MainWindow", ui).gameObject;
            Text mainText = Txt("MainText", mainWindow);
            GameObject hud = Obj("Hud", ui);
            GameObject battleArea = Obj("Battle", ui);
            GameObject eventArea = Obj("Event", ui);
            GameObject commands = Obj("Commands", ui);

            GameObject monster = Img("Monster", battleArea).gameObject;
            ((RectTransform)monster.transform).anchoredPosition = new Vector2(2, 300);
            GameObject enemyGauge = Img("EnemyGauge", battleArea).gameObject;
            GameObject enemyTurn = Obj("EnemyTurn", battleArea);
            Add<UIUpDate>(Obj("UIUpDate"), ("textEnemyTurn", Txt("EnemyTurnText", enemyTurn)), ("imageEnemyLife", enemyGauge.GetComponent<Image>()));

            GameObject gem = Obj("GameEventManager");
            PlayerStatus status = gem.AddComponent<PlayerStatus>();
            NormalEvent normal = gem.AddComponent<NormalEvent>();
            BattleEvent battle = gem.AddComponent<BattleEvent>();
            TresureEvent tresure = gem.AddComponent<TresureEvent>();
            ShopEvent shop = gem.AddComponent<ShopEvent>();
            RandomEvent random = gem.AddComponent<RandomEvent>();
            Button button = gem.AddComponent<Button>();

            GameObject gm = Obj("GameManager");
            gm.tag = "GameManager";
            TutorialController tutorial = gm.AddComponent<TutorialController>();
            gm.AddComponent<CardLoad>();
            gm.AddComponent<SkillLoad>();
            CardManager cards = gm.AddComponent<CardManager>();
            gm.AddComponent<CardAction>();
            gm.AddComponent<GameManager>();

            Obj("Purchaser").AddComponent<Purchaser>();
            Obj("AdManager").AddComponent<AdManager>();

            // --- windows
            GameObject itemWindow = Obj("ItemWindow", ui);
            ItemWindowController items = itemWindow.AddComponent<ItemWindowController>();
            GameObject equipWindow = Obj("EquipWindow", ui);
            EquipWindowController equips = equipWindow.AddComponent<EquipWindowController>();
            for (int i = 0; i <= 4; i++)
            {
                for (int j = 1; j <= 6; j++)
                {
                    Add<ItemSelect>(Img(string.Format("Item{0}_{1}", j, i), itemWindow).gameObject, ("itemWindowController", items));
                    Add<EquipSelect>(Img(string.Format("Equip{0}_{1}", j, i), equipWindow).gameObject, ("equipWindowController", equips));
                }
            }
            GameObject shopWindow = Obj("ShopWindow", ui);
            for (int j = 1; j <= 6; j++)
            {
                Add<ItemSelect>(Img(string.Format("Item{0}_2", j), shopWindow).gameObject, ("shopEvent", shop));
                Add<EquipSelect>(Img(string.Format("Equip{0}_3", j), shopWindow).gameObject, ("shopEvent", shop));
            }
            GameObject statusWindow = Obj("StatusWindow", ui);
            GameObject skillWindow = Obj("SkillWindow", ui);

            GameObject warpWindow = Obj("WarpWindow", ui);
            WarpWindowController warp = Add<WarpWindowController>(Obj("WarpWindowController", ui), ("WarpWindow", warpWindow));
            GameObject stageList = Obj("StageList", warpWindow);
            for (int s = 1; s <= 10; s++)
            {
                Set(warp, (string.Format("Stage{0:00}", s), Txt(string.Format("Stage{0:00}", s), StageButton(stageList, s, "", warp))));
                if (s <= 6) Txt(string.Format("Stage_{0:00}name", s), stageList);
                if (s <= 8) Set(warp, (string.Format("Stage{0:00}half", s), Txt(string.Format("Stage{0:00}half", s), StageButton(stageList, s, "half", warp), "中間地点")));
                if (s == 7 || s == 8) Game.FindObject(string.Format("Stage{0:00}halfButton", s)).SetActive(false); // WarpMode sets up half way for 1-6 only
            }

            GameObject lockScreen = Obj("LockScreen", ui, false);
            (string, object)[] lockFields = { ("lockScreenForPurchase", lockScreen), ("textLockScreen", Txt("LockText", lockScreen)),
                ("textLockScreenMessage", Txt("LockMessage", lockScreen)), ("imageLockScreen", Img("LockImage", lockScreen)) };
            Set(warp, lockFields);
            GameObject optionButton = Btn("OptionButton", ui, "OptionButtonText", "Option");
            StoneAddController stone = Add<StoneAddController>(Obj("StoneAddController", ui), lockFields);
            Set(stone, ("buttonOption", optionButton.GetComponent<UIButton>()), ("textButtonOption", optionButton.GetComponentInChildren<Text>()));

            GameObject optionWindow = Obj("OptionWindow", ui, false);
            GameObject dialog = Obj("DialogWindow", optionWindow, false);
            GameObject nameEntry = Obj("NameEntryWindow", optionWindow, false);
            GameObject nameEntryButton = Btn("NameEntryButton", nameEntry, "NameEntryButtonText", "OK");
            InputField input = Obj("NameInput", nameEntry).AddComponent<InputField>();
            OptionWindowController option = Add<OptionWindowController>(Obj("OptionWindowController", ui), lockFields);
            Set(option, ("textButtonOption", optionButton.GetComponentInChildren<Text>()), ("optionWindow", optionWindow),
                ("dialogWindow", dialog), ("textDialogWindow", Txt("DialogText", dialog, "全てのデータを初期化します。\nよろしいですか？")),
                ("textDialogButtonL", Txt("DialogButtonL", dialog, "はい")), ("textDialogButtonR", Txt("DialogButtonR", dialog, "いいえ")),
                ("nameEntryWindow", nameEntry), ("inputField", input), ("NameEntryButton", nameEntryButton.GetComponent<UIButton>()),
                ("NameEntryButtonText", nameEntryButton.GetComponentInChildren<Text>()), ("textNameEntryDesc", Txt("NameEntryDesc", nameEntry)),
                ("prefabTutorial", TutorialPrefab(fade)), ("canvasUI", ui),
                ("AdDelete", Btn("AdDelete", optionWindow, label: "広告を削除")), ("RestoreAdDelete", Btn("RestoreAdDelete", optionWindow, label: "購入の復元")));
            Fill(option, optionWindow);
            Game.InputHandlers[input] = new System.Action[] { option.OnEditingName, option.OnEnterName };

            GameObject gameOver = Obj("GameOverWindowController", ui);
            GameOverWindowController gameOvers = Add<GameOverWindowController>(gameOver,
                ("gameOverWindow", Obj("GameOverWindow", gameOver, false)), ("BuyStone", Obj("BuyStone", gameOver, false)));
            Set(gameOvers, ("textMessage", Txt("GameOverText", (GameObject)Get(gameOvers, "gameOverWindow"))));
            GameObject clearWindow = Obj("ClearWindow", ui, false);
            ClearWindowController clear = Add<ClearWindowController>(Obj("ClearWindowController", ui), ("clearWindow", clearWindow));
            Fill(clear, clearWindow);
            GameObject badStatusPanel = Obj("BadStatusHelp", ui, false);
            BadStatusHelpController badStatus = Add<BadStatusHelpController>(Obj("BadStatusHelpController", ui),
                ("badStatusBasePanel", badStatusPanel), ("textDescription", Txt("BadStatusText", badStatusPanel)));
            Fill(badStatus, badStatusPanel);

            // --- cards: the prefab CardManager deals from, and where they lie
            GameObject cardArea = Obj("CardArea", ui);
            GameObject cardScreen = Obj("CardScreen", ui);
            GameObject cardPrefab = Img("card", null).gameObject;
            Engine.AsPrefab(cardPrefab);
            ((RectTransform)cardPrefab.transform).sizeDelta = new Vector2(150, 200);
            cardPrefab.AddComponent<CardStatus>();
            cardPrefab.AddComponent<CardUseCheck>();
            Img("CardRect", cardPrefab);
            CanvasScaler scaler = ui.AddComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(750, 1334);

            // --- what several scripts share, as the scene held it
            GameObject normalL = Btn("NormalButton_L", commands), normalR = Btn("NormalButton_R", commands);
            GameObject randomL = Btn("RandomButton_L", commands), randomR = Btn("RandomButton_R", commands);
            GameObject tresureL = Btn("TresureButton_L", commands), tresureR = Btn("TresureButton_R", commands);
            GameObject battleL = Btn("BattleButton_L", commands), battleR = Btn("BattleButton_R", commands);
            GameObject toutchCancel = Img("ToutchCancelPanel", ui).gameObject;
            GameObject item = Img("Item", eventArea, false).gameObject, equip = Img("Equip", eventArea, false).gameObject;
            Set(itemLoad, ("Item", item));
            Set(equipLoad, ("Equip", equip));
            GameObject itemUse = Btn("ItemUseButton", itemWindow), dispose = Btn("DisposeButton", itemWindow, "CancelButtonText");
            GameObject equipButton = Btn("EquipButton", equipWindow), equipDispose = Btn("EquipDisposeButton", equipWindow);
            GameObject itemTab1 = Btn("ItemChangeButton1", itemWindow, label: "所持品"), itemTab2 = Btn("ItemChangeButton2", itemWindow, label: "装備品");
            Text itemMessage = Txt("ItemMainText", itemWindow), equipMessage = Txt("EquipMainText", equipWindow);

            Set(normal, ("MainText", mainText), ("NormalButton_L", normalL), ("NormalButton_R", normalR),
                ("NormalButton_LText", normalL.GetComponentInChildren<Text>()), ("NormalButton_RText", normalR.GetComponentInChildren<Text>()),
                ("ShopWindow", shopWindow), ("SkillWindow", skillWindow), ("ItemWindow", itemWindow), ("EquipWindow", equipWindow),
                ("StatusWindow", statusWindow), ("ToutchCancelPanel", toutchCancel), ("CanvasUI", ui), ("imageBackGround", background),
                ("warpAnimation", Animation("Warp", eventArea, 0.2f, true)));
            Set(battle, ("Monster", monster), ("EnemyGauge", enemyGauge), ("EnemyTurn", enemyTurn), ("SkillWindow", skillWindow),
                ("BattleButton_L", battleL), ("BattleButton_R", battleR),
                ("BattleButton_LText", battleL.GetComponentInChildren<Text>()), ("BattleButton_RText", battleR.GetComponentInChildren<Text>()),
                ("SkillMainText", Txt("SkillMainText", skillWindow)));
            GameObject skillUse = Btn("SkillUseButton", skillWindow), skillCancel = Btn("SkillCancelButton", skillWindow);
            Set(battle, ("SkillMessageWindow", Obj("SkillMessageWindow", skillWindow)), ("SkillUseButton", skillUse), ("SkillCancelButton", skillCancel),
                ("SkillUseButtonText", skillUse.GetComponentInChildren<Text>()), ("SkillCancelButtonText", skillCancel.GetComponentInChildren<Text>()));
            GameObject next = Btn("ButtonNextMessage", commands, "textButtonNextMessage");
            next.SetActive(false);
            Set(battle, ("ButtonNextMessage", next), ("textButtonNextMessage", next.GetComponentInChildren<Text>()));
            Set(status, ("MainMessageWindow", mainWindow));
            foreach (string hudText in new[] { "nameText", "stagename", "meterText", "turnCount", "lvText", "hpRatio", "goldText", "cristalText",
                "textStoneCount", "textCurseCount", "textBleedCount", "textConfuseCount", "textStatusUpInfo" })
                Set(status, (hudText, Txt(hudText, hud)));
            foreach (string icon in new[] { "iconPoison", "iconParalysis", "iconStone", "iconDeadCurse", "iconBleed", "iconConfuse" })
                Set(status, (icon, Img(icon, hud).gameObject));
            Set(tresure, ("ToutchCancelPanel", toutchCancel), ("Item", item), ("Equip", equip), ("TresureButton_L", tresureL), ("TresureButton_R", tresureR),
                ("TresureButton_LText", tresureL.GetComponentInChildren<Text>()), ("TresureButton_RText", tresureR.GetComponentInChildren<Text>()));
            GameObject shopL = Btn("ShopButton_L", commands), shopR = Btn("ShopButton_R", commands);
            Set(shop, ("ShopWindow", shopWindow), ("textItemDescription", Txt("ShopText", shopWindow)), ("cursorObject", Img("ShopCursor", shopWindow, false).gameObject),
                ("ShopButton_L", shopL), ("ShopButton_R", shopR), ("ShopButton_LText", shopL.GetComponentInChildren<Text>()), ("ShopButton_RText", shopR.GetComponentInChildren<Text>()));
            Set(random, ("RandomButton_L", randomL), ("RandomButton_R", randomR),
                ("RandomButton_LText", randomL.GetComponentInChildren<Text>()), ("RandomButton_RText", randomR.GetComponentInChildren<Text>()));
            Set(button, ("MainText", mainText), ("NormalButton_L", normalL), ("NormalButton_R", normalR), ("RandomButton_L", randomL), ("RandomButton_R", randomR),
                ("TresureButton_L", tresureL), ("TresureButton_R", tresureR), ("CardScreen", cardScreen), ("SkillMainText", battle.SkillMainText),
                ("ItemUseButton", itemUse), ("ItemUseButtonText", itemUse.GetComponentInChildren<Text>()),
                ("DisposeButton", dispose), ("CancelButtonText", dispose.GetComponentInChildren<Text>()),
                ("EquipButton", equipButton), ("EquipButtonText", equipButton.GetComponentInChildren<Text>()),
                ("EquipDisposeButton", equipDispose), ("EquipDisposeButtonText", equipDispose.GetComponentInChildren<Text>()),
                ("ItemChangeButton1", itemTab1), ("ItemChangeButton2", itemTab2), ("ItemMainText", itemMessage), ("EquipMainText", equipMessage),
                ("WarpMainText", Txt("WarpMainText", warpWindow)));
            Set(warp, ("WarpMainText", button.WarpMainText));
            Set(items, ("itemWindow", itemWindow), ("shopWindow", shopWindow), ("textItemDescription", itemMessage),
                ("buttonUse", itemUse.GetComponent<UIButton>()), ("buttonDrop", dispose.GetComponent<UIButton>()),
                ("textButtonUse", button.ItemUseButtonText), ("textButtonDrop", button.CancelButtonText), ("cursorObject", Img("ItemCursor", itemWindow, false).gameObject));
            Set(equips, ("textItemDescription", equipMessage), ("buttonEquip", equipButton.GetComponent<UIButton>()), ("buttonDrop", equipDispose.GetComponent<UIButton>()),
                ("textButtonEquip", button.EquipButtonText), ("textButtonDrop", button.EquipDisposeButtonText), ("cursorObject", Img("EquipCursor", equipWindow, false).gameObject));
            Set(tutorial, ("ItemChangeButton1", itemTab1.GetComponent<UIButton>()), ("ItemChangeButton2", itemTab2.GetComponent<UIButton>()),
                ("EquipChangeButton1", Btn("EquipChangeButton1", equipWindow, label: "所持品").GetComponent<UIButton>()),
                ("EquipChangeButton2", Btn("EquipChangeButton2", equipWindow, label: "装備品").GetComponent<UIButton>()),
                ("ItemWindowMessage", itemMessage), ("EquipWindowMessage", equipMessage), ("TutorialLockPanel", Obj("TutorialLockPanel", ui, false)));
            Image skillEffect = Img("SkillButtonEffect", battleL);
            Set(cards, ("canvasScaler", scaler), ("cardPrefab", cardPrefab), ("cardParent", cardArea.transform), ("cardScreen", cardScreen),
                ("imageSkillButtonEffect", skillEffect));
            GameObject stoneWindow = Obj("StoneAddWindow", ui, false);
            Set(stone, ("StoneAddWindow", stoneWindow));
            Fill(stone, stoneWindow);

            // --- the rest: each scene class to the one object of its type, plain UI for the others
            Wire(typeof(ItemSelect), typeof(EquipSelect), typeof(WarpSelect));
            Fill(normal, ui);
            Fill(battle, battleArea);
            Fill(status, statusWindow);
            Fill(tresure, eventArea);
            Set(random, ("Gold", tresure.Gold));   // one gold image in the event area, which TresureEvent hides
            Fill(shop, shopWindow);
            Fill(random, eventArea);
            Fill(button, commands);
            Fill(tutorial, ui);
            Fill(items, itemWindow);
            Fill(equips, equipWindow);
            Fill(warp, warpWindow);
            Fill(gameOvers, gameOver);
            foreach (string window in new[] { "ItemWindow", "EquipWindow", "StatusWindow", "ShopWindow", "SkillWindow", "WarpWindow",
                "WarpMessageWindow", "StatusMessageWindow", "ItemMessageWindow", "SkillMessageWindow" })
                Game.FindObject(window).SetActive(false);
            foreach (string shown in new[] { "ButtonScreen", "OptionButtonScreen", "ToutchCancelPanel", "CardLock", "ItemLock", "StatusLock",
                "AdvanceLock", "WarpLock", "OptionLock", "DeadMan01", "DeadMan02", "DeadMan03", "TreasureChest", "TreasureChestOpen",
                "TreasureChestBomb", "CrystalTreasureChest", "CrystalTreasureChestOpen", "TrapMon", "Gold", "Stone", "FloorTrap",
                "Devilstatue", "Godstatue", "Cemetary", "Blacksmith", "MonsterMask", "CancelButton" })
                foreach (GameObject go in Engine.Objects)
                    if (go.name == shown) go.SetActive(false);
        }

        /// <summary>A stage button of the warp window, which tells WarpWindowController its stage.</summary>
        static GameObject StageButton(GameObject list, int stage, string suffix, WarpWindowController warp)
        {
            GameObject go = Img(string.Format("Stage{0:00}{1}Button", stage, suffix), list).gameObject;
            go.AddComponent<UIButton>();
            Add<WarpSelect>(go, ("warpWindowController", warp));
            return go;
        }

        /// <summary>The tutorial pages that the option window opens over the game.</summary>
        static GameObject TutorialPrefab(SceneFadeManager fade)
        {
            GameObject prefab = Obj("Tutorial");
            Engine.AsPrefab(prefab);
            string[] pages =
            {
                "遊び方 1/4\n「進む」でダンジョンの奥へ進む。戦闘、宝箱、商人などのイベントが起こる。",
                "遊び方 2/4\n戦闘ではカードを上に動かして使う。同じカードを重ねるとレベルアップする。",
                "遊び方 3/4\n同じ種類のカードが3枚以上そろうとスキルが使える。",
                "遊び方 4/4\n倒れても魔石を使えばその場で復活できる。",
            };
            (string, object)[] fields = new (string, object)[pages.Length + 1];
            for (int i = 0; i < pages.Length; i++)
            {
                GameObject page = Obj(string.Format("Tutorial{0:00}", i + 1), prefab);
                Txt("PageText", page, pages[i]);
                fields[i] = (string.Format("tutorial{0:00}", i + 1), page);
            }
            fields[pages.Length] = ("sceneFadeManager", fade);
            Add<TutorialManager>(prefab, fields);
            return prefab;
        }
    }
}
