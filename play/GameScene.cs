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
        /// <summary>
        /// Builds the scene in stages: objects first, then explicit references with Set, then Fill
        /// for the remaining UI fields and Wire for references between scene classes. Fill and Wire
        /// touch only unset fields, so the Set calls made before them take precedence. Objects
        /// created later are drawn on top, and Over judges taps by that order.
        /// </summary>
        static void GameScene()
        {
            // --- objects the scripts find by name, in the order they wake up
            Sound();
            // The fade manager is kept in a variable for the tutorial prefab, whose
            // TutorialManager gets it.
            SceneFadeManager fade = Fade();

            // The data tables and loaders live together on GameData. Wire later gives each of them
            // to any scene-class field of its type, since each occurs once.
            GameObject data = Obj("GameData");
            GrowthTypeStatus growth = data.AddComponent<GrowthTypeStatus>();
            data.AddComponent<StageDataStatus>();
            data.AddComponent<MonsterStatus>();
            data.AddComponent<ItemStatus>();
            data.AddComponent<EquipStatus>();
            ItemLoad itemLoad = data.AddComponent<ItemLoad>();
            EquipLoad equipLoad = data.AddComponent<EquipLoad>();
            data.AddComponent<PlayerData>();

            GameObject canvasGame = Canvas("CanvasGame");
            Image fadeWindow = Img("FadeWindow", canvasGame);
            // The fade window starts clear, so it hides nothing until something changes its color.
            fadeWindow.color = Color.clear;
            fadeWindow.gameObject.AddComponent<FadeWindowController>();

            // --- the screen (750 x 1334, y up from its middle), drawn in this order: what comes later lies on top
            GameObject ui = Canvas("CanvasUI");
            // The background comes first under CanvasUI, so everything else is drawn over it.
            Image background = Img("BackGround", ui);
            // MainWindow spans y 230 to 430 on the screen.
            GameObject mainWindow = At(Img("MainWindow", ui).gameObject, 0, 330, 750, 200);
            Text mainText = Txt("MainText", mainWindow);
            // The HUD spans y 420 to 620, at the top of the 1334-high screen.
            GameObject hud = At(Obj("Hud", ui), 0, 520, 750, 200);
            // The battle and event areas share the same rectangle, y -50 to 250.
            GameObject battleArea = At(Obj("Battle", ui), 0, 100, 750, 300);
            GameObject eventArea = At(Obj("Event", ui), 0, 100, 750, 300);
            // Dealt cards go here, in the band y -300 to -100.
            GameObject cardArea = At(Obj("CardArea", ui), 0, -200, 750, 200);
            GameObject cardScreen = Obj("CardScreen", ui);
            // The command row spans y -480 to -360. Buttons placed with Left and Right at y 0 fill
            // it.
            GameObject commands = At(Obj("Commands", ui), 0, -420, 750, 120);   // one row: a left and a right button

            // Only the monster's position is set; its size stays as Img made it.
            GameObject monster = Img("Monster", battleArea).gameObject;
            ((RectTransform)monster.transform).anchoredPosition = new Vector2(2, 300);
            GameObject enemyGauge = Img("EnemyGauge", battleArea).gameObject;
            GameObject enemyTurn = Obj("EnemyTurn", battleArea);
            // UIUpDate gets the enemy-turn text and the gauge image created just above.
            Add<UIUpDate>(Obj("UIUpDate"), ("textEnemyTurn", Txt("EnemyTurnText", enemyTurn)), ("imageEnemyLife", enemyGauge.GetComponent<Image>()));

            GameObject gem = Obj("GameEventManager");
            PlayerStatus status = gem.AddComponent<PlayerStatus>();
            NormalEvent normal = gem.AddComponent<NormalEvent>();
            // Button here is the game's class. UnityEngine.UI.Button is called UIButton in this
            // file.
            BattleEvent battle = gem.AddComponent<BattleEvent>();
            TresureEvent tresure = gem.AddComponent<TresureEvent>();
            ShopEvent shop = gem.AddComponent<ShopEvent>();
            RandomEvent random = gem.AddComponent<RandomEvent>();
            Button button = gem.AddComponent<Button>();

            GameObject gm = Obj("GameManager");
            // The GameManager object carries the "GameManager" tag.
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
            // windows lie over the middle of the screen, between the top row (Option) and the bottom row (items, status)
            GameObject clearWindow = At(Img("ClearWindow", ui, false).gameObject, 0, 20, 750, 1100);   // the bag opens over it
            // The shop spans y -360 to 230, so it ends at the top of the command row and leaves
            // the row's buttons tappable.
            GameObject shopWindow = At(Img("ShopWindow", ui).gameObject, 0, -65, 750, 590);   // over the dungeon, beside the command row
            for (int j = 1; j <= 6; j++)
            {
                // Six slots per row at x = (j - 3.5) * 110: -275, -165, -55, 55, 165, 275. Items
                // sit at y 150 and gear at y 30; each slot is given the ShopEvent.
                Add<ItemSelect>(At(Img(string.Format("Item{0}_2", j), shopWindow).gameObject, (j - 3.5f) * 110, 150, 90, 90), ("shopEvent", shop));
                Add<EquipSelect>(At(Img(string.Format("Equip{0}_3", j), shopWindow).gameObject, (j - 3.5f) * 110, 30, 90, 90), ("shopEvent", shop));
            }
            // the bag, the gear and the status lie over the cards and the command row, and over the shop when selling
            GameObject itemWindow = At(Img("ItemWindow", ui).gameObject, 0, -130, 750, 700);
            // The bag and the gear window span y -480 to 220, covering the cards and the command
            // row.
            ItemWindowController items = itemWindow.AddComponent<ItemWindowController>();
            GameObject equipWindow = At(Img("EquipWindow", ui).gameObject, 0, -130, 750, 700);
            EquipWindowController equips = equipWindow.AddComponent<EquipWindowController>();
            for (int i = 0; i <= 4; i++)
            {
                for (int j = 1; j <= 6; j++)
                {
                    // Five rows at y = 240 - 100 * i, from 240 down to -160, each with six slots,
                    // for 30 item and 30 gear slots. Each slot gets its window's controller.
                    Add<ItemSelect>(At(Img(string.Format("Item{0}_{1}", j, i), itemWindow).gameObject, (j - 3.5f) * 110, 240 - i * 100, 90, 90), ("itemWindowController", items));
                    Add<EquipSelect>(At(Img(string.Format("Equip{0}_{1}", j, i), equipWindow).gameObject, (j - 3.5f) * 110, 240 - i * 100, 90, 90), ("equipWindowController", equips));
                }
            }
            // The status window has the same rectangle as the bag.
            GameObject statusWindow = At(Img("StatusWindow", ui).gameObject, 0, -130, 750, 700);
            // The skill window takes the command row's rectangle and is created later, so its
            // buttons lie over the battle buttons.
            GameObject skillWindow = At(Obj("SkillWindow", ui), 0, -420, 750, 120);   // its buttons over the battle's

            GameObject warpWindow = At(Img("WarpWindow", ui).gameObject, 0, 20, 750, 1100);
            // The controller sits on its own object and holds the window through its WarpWindow
            // field.
            WarpWindowController warp = Add<WarpWindowController>(Obj("WarpWindowController", ui), ("WarpWindow", warpWindow));
            GameObject stageList = Obj("StageList", warpWindow);
            for (int s = 1; s <= 10; s++)
            {
                // StageButton creates the button, and the label text inside it is stored in warp's
                // field of the same name. For s = 3, that is "Stage03" inside "Stage03Button".
                Set(warp, (string.Format("Stage{0:00}", s), Txt(string.Format("Stage{0:00}", s), StageButton(stageList, s, "", warp))));
                // Only stages 1 to 6 get a name text.
                if (s <= 6) Txt(string.Format("Stage_{0:00}name", s), stageList);
                // Stages 1 to 8 get a half-way button. Its label is stored in warp's "StageNNhalf"
                // field.
                if (s <= 8) Set(warp, (string.Format("Stage{0:00}half", s), Txt(string.Format("Stage{0:00}half", s), StageButton(stageList, s, "half", warp), "中間地点")));
                if (s == 7 || s == 8) Game.FindObject(string.Format("Stage{0:00}halfButton", s)).SetActive(false); // WarpMode sets up half way for 1-6 only
            }

            // The lock screen stretches over the whole UI and starts hidden. It is moved to the
            // top at the end.
            GameObject lockScreen = Stretch(Img("LockScreen", ui, false).gameObject);
            (string, object)[] lockFields = { ("lockScreenForPurchase", lockScreen), ("textLockScreen", Txt("LockText", lockScreen)),
                ("textLockScreenMessage", Txt("LockMessage", lockScreen)), ("imageLockScreen", Img("LockImage", lockScreen)) };
            // The same lock tuple array is given to warp, stone and option, so all three share one
            // lock screen and its texts.
            Set(warp, lockFields);
            // The option button sits at the top right, spanning x 230 to 370 and y 580 to 660.
            GameObject optionButton = At(Btn("OptionButton", ui, "OptionButtonText", "Option"), 300, 620, 140, 80);
            // OptionButtonScreen has the option button's rectangle and comes later, so while shown
            // it covers the button. It is hidden at the end.
            Set(normal, ("OptionButtonScreen", At(Img("OptionButtonScreen", ui).gameObject, 300, 620, 140, 80)));
            // The stone controller takes the lock fields, then the option button and its label.
            StoneAddController stone = Add<StoneAddController>(Obj("StoneAddController", ui), lockFields);
            Set(stone, ("buttonOption", optionButton.GetComponent<UIButton>()), ("textButtonOption", optionButton.GetComponentInChildren<Text>()));

            GameObject optionWindow = At(Img("OptionWindow", ui, false).gameObject, 0, 20, 750, 1100);
            // Both purchase buttons sit at y -470 of the option window, side by side.
            GameObject adDelete = At(Btn("AdDelete", optionWindow, label: "広告を削除"), -190, -470, 360, 110);
            GameObject restoreAdDelete = At(Btn("RestoreAdDelete", optionWindow, label: "購入の復元"), 190, -470, 360, 110);
            // The dialog and the name entry fill the option window and start hidden.
            GameObject dialog = Stretch(Img("DialogWindow", optionWindow, false).gameObject);
            GameObject nameEntry = Stretch(Img("NameEntryWindow", optionWindow, false).gameObject);
            GameObject nameEntryButton = At(Btn("NameEntryButton", nameEntry, "NameEntryButtonText", "OK"), 0, -300, 360, 110);
            // The input field has no parent image, so it covers nothing in Over.
            InputField input = Obj("NameInput", nameEntry).AddComponent<InputField>();
            OptionWindowController option = Add<OptionWindowController>(Obj("OptionWindowController", ui), lockFields);
            Set(option, ("textButtonOption", optionButton.GetComponentInChildren<Text>()), ("optionWindow", optionWindow),
                ("dialogWindow", dialog), ("textDialogWindow", Txt("DialogText", dialog, "全てのデータを初期化します。\nよろしいですか？")),
                ("textDialogButtonL", Txt("DialogButtonL", dialog, "はい")), ("textDialogButtonR", Txt("DialogButtonR", dialog, "いいえ")),
                ("nameEntryWindow", nameEntry), ("inputField", input), ("NameEntryButton", nameEntryButton.GetComponent<UIButton>()),
                ("NameEntryButtonText", nameEntryButton.GetComponentInChildren<Text>()), ("textNameEntryDesc", Txt("NameEntryDesc", nameEntry)),
                ("prefabTutorial", TutorialPrefab(fade)), ("canvasUI", ui),
                ("AdDelete", adDelete), ("RestoreAdDelete", restoreAdDelete));
            // Fill runs after Set, so it only creates the option controller's fields still unset.
            Fill(option, optionWindow);
            // The Type command runs these after setting the text: OnEditingName first, then
            // OnEnterName.
            Game.InputHandlers[input] = new System.Action[] { option.OnEditingName, option.OnEnterName };

            GameObject gameOver = Obj("GameOverWindowController", ui);
            GameOverWindowController gameOvers = Add<GameOverWindowController>(gameOver,
                ("gameOverWindow", At(Img("GameOverWindow", gameOver, false).gameObject, 0, 20, 750, 1100)), ("BuyStone", Obj("BuyStone", gameOver, false)));
            // Get reads back the window just given to the controller, so the message text becomes
            // its child.
            Set(gameOvers, ("textMessage", Txt("GameOverText", (GameObject)Get(gameOvers, "gameOverWindow"))));
            ClearWindowController clear = Add<ClearWindowController>(Obj("ClearWindowController", ui), ("clearWindow", clearWindow));
            // The clear controller's other fields are filled under its window, which starts
            // hidden.
            Fill(clear, clearWindow);
            GameObject badStatusPanel = Stretch(Img("BadStatusHelp", ui, false).gameObject);
            BadStatusHelpController badStatus = Add<BadStatusHelpController>(Obj("BadStatusHelpController", ui),
                ("badStatusBasePanel", badStatusPanel), ("textDescription", Txt("BadStatusText", badStatusPanel)));
            // The bad-status controller's remaining fields are filled under its panel.
            Fill(badStatus, badStatusPanel);

            // --- cards: the prefab CardManager deals from, and where they lie
            GameObject cardPrefab = Img("card", null).gameObject;
            // The card has no parent and is marked as a prefab for CardManager to deal from.
            Engine.AsPrefab(cardPrefab);
            ((RectTransform)cardPrefab.transform).sizeDelta = new Vector2(150, 200);
            // Each dealt card carries CardStatus, which Shows reads for the card's name, and
            // CardUseCheck.
            cardPrefab.AddComponent<CardStatus>();
            cardPrefab.AddComponent<CardUseCheck>();
            Img("CardRect", cardPrefab);
            // The scaler's reference matches the canvas size of 750 x 1334. Wire leaves
            // CanvasScaler alone, so CardManager gets it through Set below.
            CanvasScaler scaler = ui.AddComponent<CanvasScaler>();
            scaler.referenceResolution = new Vector2(750, 1334);

            // --- what several scripts share, as the scene held it
            // the command row: each event's pair over the ones before it (the battle's over the events that start one),
            // the treasure's questions over its pair, then the screen that stops them while a message plays
            GameObject normalL = Left(Btn("NormalButton_L", commands)), normalR = Right(Btn("NormalButton_R", commands));
            // The pairs are created in this order, so the battle's buttons, created last, lie over
            // the others at the same places.
            GameObject randomL = Left(Btn("RandomButton_L", commands)), randomR = Right(Btn("RandomButton_R", commands));
            GameObject tresureL = Left(Btn("TresureButton_L", commands)), tresureR = Right(Btn("TresureButton_R", commands));
            GameObject shopL = Left(Btn("ShopButton_L", commands)), shopR = Right(Btn("ShopButton_R", commands));
            GameObject battleL = Left(Btn("BattleButton_L", commands)), battleR = Right(Btn("BattleButton_R", commands));
            // The treasure event's trap, item and cancel buttons come after the pairs and lie over
            // them. Each one and its label go into tresure's fields of the same name.
            foreach ((string name, bool right) in new[] { ("TrapButton_L", false), ("TrapButton_R", true), ("ItemGetButton", false), ("CancelButton", true) })
            {
                GameObject go = Btn(name, commands);
                Set(tresure, (name, right ? Right(go) : Left(go)), (name + "Text", go.GetComponentInChildren<Text>()));
            }
            // The button screen covers the whole command row over the buttons made so far. It is
            // hidden at the end.
            Set(normal, ("ButtonScreen", At(Img("ButtonScreen", commands).gameObject, 0, 0, 750, 120)));
            // The next-message button covers the command row. It is created later and starts
            // hidden.
            GameObject next = At(Btn("ButtonNextMessage", ui, "textButtonNextMessage"), 0, -420, 740, 110);   // 次へ: over the command row
            next.SetActive(false);
            // The touch-cancel panel stretches over the UI. It is moved to the top at the end.
            GameObject toutchCancel = Stretch(Img("ToutchCancelPanel", ui).gameObject);
            // One item image and one gear image in the event area are shared by the loaders and
            // the treasure event.
            GameObject item = Img("Item", eventArea, false).gameObject, equip = Img("Equip", eventArea, false).gameObject;
            Set(itemLoad, ("Item", item));
            Set(equipLoad, ("Equip", equip));
            // The window's middle is at -130, so y -290 inside it is -420 on screen, the height of
            // the command row.
            GameObject itemUse = Left(Btn("ItemUseButton", itemWindow), -290), dispose = Right(Btn("DisposeButton", itemWindow, "CancelButtonText"), -290);
            GameObject equipButton = Left(Btn("EquipButton", equipWindow), -290), equipDispose = Right(Btn("EquipDisposeButton", equipWindow), -290);
            // The tabs sit near the top of the bag window, at y 320 inside it.
            GameObject itemTab1 = At(Btn("ItemChangeButton1", itemWindow, label: "所持品"), -100, 320, 180, 50);
            GameObject itemTab2 = At(Btn("ItemChangeButton2", itemWindow, label: "装備品"), 100, 320, 180, 50);
            foreach (string confirm in new[] { "ItemConfirmButton_L", "ItemConfirmButton_R", "EquipConfirmButton_L", "EquipConfirmButton_R" })
            {   // the discard question's はい/いいえ over 使う/捨てる
                // The confirm buttons are created after the use and dispose buttons, so they lie
                // over them.
                GameObject go = Btn(confirm, confirm.StartsWith("Item") ? itemWindow : equipWindow);
                Set(button, (confirm, confirm.EndsWith("R") ? Right(go, -290) : Left(go, -290)), (confirm + "Text", go.GetComponentInChildren<Text>()));
            }
            GameObject growType = Left(Btn("GrowTypeButton", statusWindow), -290);
            // The grow-type button and its label go to the game's Button class.
            Set(button, ("GrowTypeButton", growType), ("GrowTypeButtonText", growType.GetComponentInChildren<Text>()));
            Text itemMessage = Txt("ItemMainText", itemWindow), equipMessage = Txt("EquipMainText", equipWindow);

            // The normal event gets the main text, its button pair, the windows and a looping warp
            // animation.
            Set(normal, ("MainText", mainText), ("NormalButton_L", normalL), ("NormalButton_R", normalR),
                ("NormalButton_LText", normalL.GetComponentInChildren<Text>()), ("NormalButton_RText", normalR.GetComponentInChildren<Text>()),
                ("ShopWindow", shopWindow), ("SkillWindow", skillWindow), ("ItemWindow", itemWindow), ("EquipWindow", equipWindow),
                ("StatusWindow", statusWindow), ("ToutchCancelPanel", toutchCancel), ("CanvasUI", ui), ("imageBackGround", background),
                ("warpAnimation", Animation("Warp", eventArea, 0.2f, true)));
            // The battle event gets the monster, gauge, enemy-turn object, skill window and its
            // own button pair.
            Set(battle, ("Monster", monster), ("EnemyGauge", enemyGauge), ("EnemyTurn", enemyTurn), ("SkillWindow", skillWindow),
                ("BattleButton_L", battleL), ("BattleButton_R", battleR),
                ("BattleButton_LText", battleL.GetComponentInChildren<Text>()), ("BattleButton_RText", battleR.GetComponentInChildren<Text>()),
                ("SkillMainText", Txt("SkillMainText", skillWindow)));
            // The skill buttons are created inside the skill window.
            GameObject skillUse = Left(Btn("SkillUseButton", skillWindow)), skillCancel = Right(Btn("SkillCancelButton", skillWindow));
            Set(battle, ("SkillMessageWindow", Obj("SkillMessageWindow", skillWindow)), ("SkillUseButton", skillUse), ("SkillCancelButton", skillCancel),
                ("SkillUseButtonText", skillUse.GetComponentInChildren<Text>()), ("SkillCancelButtonText", skillCancel.GetComponentInChildren<Text>()));
            // The battle event also holds the next-message button and its label.
            Set(battle, ("ButtonNextMessage", next), ("textButtonNextMessage", next.GetComponentInChildren<Text>()));
            Set(status, ("MainMessageWindow", mainWindow));
            string[] icons = { "iconPoison", "iconParalysis", "iconStone", "iconDeadCurse", "iconBleed", "iconConfuse" };
            for (int i = 0; i < icons.Length; i++)
                Set(status, (icons[i], At(Img(icons[i], hud).gameObject, -300 + i * 60, -70, 50, 50)));
            // Get reads back the bleed icon set just above, so the bleed count becomes its child.
            // The other texts go into the HUD.
            foreach (string hudText in new[] { "nameText", "stagename", "meterText", "turnCount", "lvText", "hpRatio", "goldText", "cristalText",
                "textStoneCount", "textCurseCount", "textBleedCount", "textConfuseCount", "textStatusUpInfo" })
                Set(status, (hudText, Txt(hudText, hudText == "textBleedCount" ? (GameObject)Get(status, "iconBleed") : hud)));   // the bleed count on its icon
            // The treasure event shares the touch-cancel panel and the item and gear images.
            Set(tresure, ("ToutchCancelPanel", toutchCancel), ("Item", item), ("Equip", equip), ("TresureButton_L", tresureL), ("TresureButton_R", tresureR),
                ("TresureButton_LText", tresureL.GetComponentInChildren<Text>()), ("TresureButton_RText", tresureR.GetComponentInChildren<Text>()));
            // The shop gets its description text, a hidden cursor and its button pair.
            Set(shop, ("ShopWindow", shopWindow), ("textItemDescription", Txt("ShopText", shopWindow)), ("cursorObject", Art("ShopCursor", shopWindow, false).gameObject),
                ("ShopButton_L", shopL), ("ShopButton_R", shopR), ("ShopButton_LText", shopL.GetComponentInChildren<Text>()), ("ShopButton_RText", shopR.GetComponentInChildren<Text>()));
            // The random event gets its button pair and labels.
            Set(random, ("RandomButton_L", randomL), ("RandomButton_R", randomR),
                ("RandomButton_LText", randomL.GetComponentInChildren<Text>()), ("RandomButton_RText", randomR.GetComponentInChildren<Text>()));
            // battle.SkillMainText is read back from the field set above, so the game's Button
            // class shares the same text object.
            Set(button, ("MainText", mainText), ("NormalButton_L", normalL), ("NormalButton_R", normalR), ("RandomButton_L", randomL), ("RandomButton_R", randomR),
                ("TresureButton_L", tresureL), ("TresureButton_R", tresureR), ("CardScreen", cardScreen), ("SkillMainText", battle.SkillMainText),
                ("ItemUseButton", itemUse), ("ItemUseButtonText", itemUse.GetComponentInChildren<Text>()),
                ("DisposeButton", dispose), ("CancelButtonText", dispose.GetComponentInChildren<Text>()),
                ("EquipButton", equipButton), ("EquipButtonText", equipButton.GetComponentInChildren<Text>()),
                ("EquipDisposeButton", equipDispose), ("EquipDisposeButtonText", equipDispose.GetComponentInChildren<Text>()),
                ("ItemChangeButton1", itemTab1), ("ItemChangeButton2", itemTab2), ("ItemMainText", itemMessage), ("EquipMainText", equipMessage),
                ("WarpMainText", Txt("WarpMainText", warpWindow)));
            // The warp controller shares the warp text just given to the Button class.
            Set(warp, ("WarpMainText", button.WarpMainText));
            // The bag controller reuses the label texts stored in the Button class, so both hold
            // the same objects.
            Set(items, ("itemWindow", itemWindow), ("shopWindow", shopWindow), ("textItemDescription", itemMessage),
                ("buttonUse", itemUse.GetComponent<UIButton>()), ("buttonDrop", dispose.GetComponent<UIButton>()),
                ("textButtonUse", button.ItemUseButtonText), ("textButtonDrop", button.CancelButtonText), ("cursorObject", Art("ItemCursor", itemWindow, false).gameObject));
            // The gear controller also reuses the label texts stored in the Button class.
            Set(equips, ("textItemDescription", equipMessage), ("buttonEquip", equipButton.GetComponent<UIButton>()), ("buttonDrop", equipDispose.GetComponent<UIButton>()),
                ("textButtonEquip", button.EquipButtonText), ("textButtonDrop", button.EquipDisposeButtonText), ("cursorObject", Art("EquipCursor", equipWindow, false).gameObject));
            // The gear tabs are created here, at the same places as the bag's tabs.
            Set(tutorial, ("ItemChangeButton1", itemTab1.GetComponent<UIButton>()), ("ItemChangeButton2", itemTab2.GetComponent<UIButton>()),
                ("EquipChangeButton1", At(Btn("EquipChangeButton1", equipWindow, label: "所持品"), -100, 320, 180, 50).GetComponent<UIButton>()),
                ("EquipChangeButton2", At(Btn("EquipChangeButton2", equipWindow, label: "装備品"), 100, 320, 180, 50).GetComponent<UIButton>()),
                ("ItemWindowMessage", itemMessage), ("EquipWindowMessage", equipMessage));
            // The skill effect image is a child of the battle's left button.
            Image skillEffect = Img("SkillButtonEffect", battleL);
            // CardManager deals the prefab into the card area, with the scaler and the card
            // screen.
            Set(cards, ("canvasScaler", scaler), ("cardPrefab", cardPrefab), ("cardParent", cardArea.transform), ("cardScreen", cardScreen),
                ("imageSkillButtonEffect", skillEffect));
            GameObject stoneWindow = At(Img("StoneAddWindow", ui, false).gameObject, 0, 20, 750, 1100);
            Set(stone, ("StoneAddWindow", stoneWindow));
            // Fill names created objects after their fields, so FindObject can find the stone
            // buttons and place them.
            Fill(stone, stoneWindow);
            // y -470 places the buttons low in the stone window.
            Left(Game.FindObject("StoneAddButton"), -470);
            Right(Game.FindObject("StoneCancelButton"), -470);

            // --- the rest: each scene class to the one object of its type, plain UI for the others
            Wire(typeof(ItemSelect), typeof(EquipSelect), typeof(WarpSelect));
            // Each Fill only creates fields still null, and the parent given decides where the new
            // objects lie and in which order they are drawn.
            Fill(normal, ui);
            Fill(battle, battleArea);
            Fill(status, statusWindow);
            Fill(tresure, eventArea);
            // This runs after Fill(tresure), so tresure.Gold exists, and before Fill(random),
            // which then skips Gold.
            Set(random, ("Gold", tresure.Gold));   // one gold image in the event area, which TresureEvent hides
            Fill(shop, shopWindow);
            Fill(random, eventArea);
            Fill(button, commands);
            // y -160 below the command row's middle at -420 puts these at y -580 on screen.
            // ItemLock and StatusLock use the same places.
            At(Game.FindObject("ItemButton"), -300, -160, 130, 100);   // the bottom row, below the commands
            // The status button sits beside the item button on the bottom row.
            At(Game.FindObject("StatusButton"), -150, -160, 130, 100);
            // the tutorial's locks, each over what it locks, on a panel over the windows
            GameObject lockPanel = Obj("TutorialLockPanel", ui, false);
            // Each lock repeats the rectangle of what it guards. CardLock matches the shop window;
            // AdvanceLock and WarpLock match the left and right command buttons; OptionLock
            // matches the option button.
            Set(tutorial, ("TutorialLockPanel", lockPanel), ("CardLock", At(Img("CardLock", lockPanel).gameObject, 0, -65, 750, 590)),
                ("ItemLock", At(Img("ItemLock", lockPanel).gameObject, -300, -580, 130, 100)), ("StatusLock", At(Img("StatusLock", lockPanel).gameObject, -150, -580, 130, 100)),
                ("AdvanceLock", At(Img("AdvanceLock", lockPanel).gameObject, -190, -420, 360, 110)), ("WarpLock", At(Img("WarpLock", lockPanel).gameObject, 190, -420, 360, 110)),
                ("OptionLock", At(Img("OptionLock", lockPanel).gameObject, 300, 620, 140, 80)));
            Fill(items, itemWindow);
            Fill(equips, equipWindow);
            // Fill creates the warp window's remaining fields, then the warp buttons are placed at
            // y -470.
            Fill(warp, warpWindow);
            Left(Game.FindObject("WarpButton"), -470);
            Right(Game.FindObject("WarpCancelButton"), -470);
            Fill(gameOvers, gameOver);
            // The windows are hidden after their contents were built and found. FindObject also
            // returns inactive objects, so the order here does not matter.
            foreach (string window in new[] { "ItemWindow", "EquipWindow", "StatusWindow", "ShopWindow", "SkillWindow", "WarpWindow",
                "WarpMessageWindow", "StatusMessageWindow", "ItemMessageWindow", "SkillMessageWindow" })
                Game.FindObject(window).SetActive(false);
            // Every object of each name is hidden, not only the first one found.
            foreach (string shown in new[] { "ButtonScreen", "OptionButtonScreen", "ToutchCancelPanel", "CardLock", "ItemLock", "StatusLock",
                "AdvanceLock", "WarpLock", "OptionLock", "DeadMan01", "DeadMan02", "DeadMan03", "TreasureChest", "TreasureChestOpen",
                "TreasureChestBomb", "CrystalTreasureChest", "CrystalTreasureChestOpen", "TrapMon", "Gold", "Stone", "FloorTrap",
                "Devilstatue", "Godstatue", "Cemetary", "Blacksmith", "MonsterMask", "CancelButton", "SkillButton",
                "ItemConfirmButton_L", "ItemConfirmButton_R", "EquipConfirmButton_L", "EquipConfirmButton_R", "TrapButton_L", "TrapButton_R", "ItemGetButton" })
                foreach (GameObject go in Engine.Objects)
                    if (go.name == shown) go.SetActive(false);
            // on top: the panel that stops input (over the whole screen but 次へ of a battle's talk), the tutorial's locks, the purchase lock
            foreach (GameObject top in new[] { toutchCancel, next, lockPanel, lockScreen }) top.transform.SetAsLastSibling();
        }

        /// <summary>The left and the right button of a command row (the row's middle at y).</summary>
        static GameObject Left(GameObject go, float y = 0) { return At(go, -190, y, 360, 110); }
        /// <summary>
        /// Left and Right are 360 wide at x -190 and 190, spanning -370 to 10 and -10 to 370, so
        /// they overlap by 20 at the middle.
        /// </summary>
        static GameObject Right(GameObject go, float y = 0) { return At(go, 190, y, 360, 110); }

        /// <summary>A stage button of the warp window, which tells WarpWindowController its stage.</summary>
        static GameObject StageButton(GameObject list, int stage, string suffix, WarpWindowController warp)
        {
            // Plain stage buttons sit at x -150 and half-way buttons at x 170. y = 470 - 80 *
            // stage gives 390 for stage 1 and -330 for stage 10.
            GameObject go = At(Img(string.Format("Stage{0:00}{1}Button", stage, suffix), list).gameObject, suffix == "" ? -150 : 170, 470 - stage * 80, 280, 70);
            go.AddComponent<UIButton>();
            // Each stage button gets WarpSelect with the controller, the way the scene passes the
            // stage to it.
            Add<WarpSelect>(go, ("warpWindowController", warp));
            return go;
        }

        /// <summary>The tutorial pages that the option window opens over the game.</summary>
        static GameObject TutorialPrefab(SceneFadeManager fade)
        {
            // The tutorial has no parent and stretches over the screen once placed in a parent.
            GameObject prefab = Stretch(Img("Tutorial", null).gameObject);   // over the whole screen
            Engine.AsPrefab(prefab);
            string[] pages =
            {
                "遊び方 1/4\n「進む」でダンジョンの奥へ進む。戦闘、宝箱、商人などのイベントが起こる。",
                "遊び方 2/4\n戦闘ではカードを上に動かして使う。同じカードを重ねるとレベルアップする。",
                "遊び方 3/4\n同じ種類のカードが3枚以上そろうとスキルが使える。",
                "遊び方 4/4\n倒れても魔石を使えばその場で復活できる。",
            };
            (string, object)[] fields = new (string, object)[pages.Length + 1];
            // The pages are named Tutorial01 to Tutorial04, each with its text, and stored in the
            // fields tutorial01 to tutorial04.
            for (int i = 0; i < pages.Length; i++)
            {
                GameObject page = Obj(string.Format("Tutorial{0:00}", i + 1), prefab);
                Txt("PageText", page, pages[i]);
                fields[i] = (string.Format("tutorial{0:00}", i + 1), page);
            }
            // The last slot of the array holds the fade manager, after the four pages.
            fields[pages.Length] = ("sceneFadeManager", fade);
            Add<TutorialManager>(prefab, fields);
            return prefab;
        }
    }
}
