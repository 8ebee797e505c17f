// Home and account jobs: registration, debug menus, my page, menu and options, mail, missions and
// achievements, the BGM player, library and collection, movie/photo/sign scaling
// (the new player's tutorial is walked in StartTests).
using System.Linq;
using Brirezo.Services;
using Brirezo.Views;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Brirezo.Tests
{
    /// <summary>
    /// Each test starts from the server's default data and a fresh player data folder (the GameTest
    /// constructor does both), so tests that change the server data with Server.Edit do it before
    /// LoginToMypage or BootTo. The only exception is the level test, which edits after the first
    /// login and then starts again.
    /// </summary>
    public class HomeTests : GameTest
    {
        public HomeTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// The data select path: the registration screen names the current save, the change button
        /// lists the other save, and confirming tells the server which save to use, then returns to
        /// the title.
        /// </summary>
        [Fact]
        public void RegistrationSwitchesToTheOtherSaveData()
        {
            BootTo<TitleAction>();
            // dataSelectButton on the title opens the registration screen, which reads the save
            // list from /guestaccount/get_savedata; the next two tests change that list.
            Tap("dataSelectButton");
            WaitFor<RegistrationAction>();
            Assert.Contains("nowFileName: ファイルB", Game.Screen());
            Tap("unselect");
            // unselect is tapped before changeButton, which then opens the select screen showing
            // the other save's name, user name and level from the default data.
            Tap("changeButton");
            WaitFor<RegistrationDataSelectAction>();
            var screen = Game.Screen();
            Assert.Contains("savedataName: 「ファイルA」", screen);
            Assert.Contains("userName: Hanako", screen);
            Assert.Contains("userLv: 30", screen);
            // Confirming posts the chosen save to /guestaccount/set_savedata with savedata_type
            // "1" and goes back to the title with the registration view gone.
            Tap("confirmButton");
            WaitFor<TitleAction>();
            Assert.Contains(Server.Requests, r => r.Path == "/guestaccount/set_savedata" && r.Form["savedata_type"] == "1");
            Assert.DoesNotContain("RegistrationView", Game.Screen());
        }

        /// <summary>
        /// An empty subject list plus a summary count of 0 gives a mailbox with nothing to show.
        /// </summary>
        [Fact]
        public void AnEmptyMailboxShowsTheEmptyMessage()
        {
            Server.Edit(d =>
            {
                // Both answers are emptied: the subjects fill the list, and the summary count
                // drives the sub menu badge checked just below.
                d["rpc"]["MailBox.get_subjects"] = new System.Text.Json.Nodes.JsonArray();
                d["rpc"]["MailBox.get_summary"]["count"] = 0;
            });
            var mypage = LoginToMypage();
            // With a count of zero the badge stays off, unlike the default data, whose unread
            // mails light it on my page.
            Assert.False(mypage.view.subMenuInformation.activeSelf);
            Tap("subMenuButton");
            Tap("mailButton");
            var mail = WaitFor<MailAction>();
            // The empty message shows and the item list is hidden, so no mail title reaches the
            // screen listing.
            Assert.True(mail.view.emptyMessage.activeSelf);
            Assert.False(mail.view.items.activeSelf);
            Assert.DoesNotContain("title:", Game.Screen());
        }

        /// <summary>
        /// A claim the server answers with prize false is read as a late claim.
        /// </summary>
        [Fact]
        public void ALateMissionClaimShowsTheExpiryAlert()
        {
            // Only the confirm's prize flag changes; the mission list itself still comes from the
            // default data.
            Server.Edit(d => d["rpc"]["GrowthMission.confirm"]["prize"] = false);
            LoginToMypage();
            Tap("missionButton");
            WaitFor<MissionAction>();
            // The claim shows the expiry alert instead of the reward popup, and the mission stays
            // listed.
            Tap("getButton");
            var screen = Game.Screen();
            Assert.Contains("期限が終了しています", screen);
            Assert.DoesNotContain("RewardPopupView", screen);
            Assert.Contains("missionNameText: Clear quest 1-1", screen);
        }

        /// <summary>
        /// An empty save list makes the data select fail.
        /// </summary>
        [Fact]
        public void NoSaveDataIsANetworkFailure()
        {
            // With no save at all, the tap on dataSelectButton shows the failure alert in place of
            // the registration screen, and no save is ever set.
            Server.Edit(d => d["http"]["/guestaccount/get_savedata"]["savedata"] = new System.Text.Json.Nodes.JsonArray());
            BootTo<TitleAction>();
            Tap("dataSelectButton");
            Assert.Contains("通信に失敗しました", Game.Screen());
            Assert.False(Server.WasCalled("/guestaccount/set_savedata"));
        }

        /// <summary>
        /// Without the first save entry of the default list, the registration screen offers the
        /// linkage button.
        /// </summary>
        [Fact]
        public void RegistrationLinkageIsOfferedWithoutAPlatformSave()
        {
            // RemoveAt(0) drops the first entry of the server's default save list; the other
            // entries stay.
            Server.Edit(d => d["http"]["/guestaccount/get_savedata"]["savedata"].AsArray().RemoveAt(0));
            BootTo<TitleAction>();
            Tap("dataSelectButton");
            WaitFor<RegistrationAction>();
            Tap("torvatraLinkageButton");
            WaitFor<RegistrationLinkageAction>();
            // Cancelling closes only the linkage view; the registration view under it stays open.
            Tap("cancelButton");
            Assert.DoesNotContain("RegistrationLinkageView", Game.Screen());
            Assert.Contains("RegistrationView", Game.Screen());
        }

        /// <summary>
        /// The balloons are read from the alert's Text children with inactive ones included (the
        /// true argument), so notices waiting their turn still count.
        /// </summary>
        [Fact]
        public void MyPageShowsTheNoticesHeaderAndSecretaryAndOpensTheMenu()
        {
            var mypage = LoginToMypage();
            var balloons = mypage.view.mypage_Alert.alert.GetComponentsInChildren<Text>(true).Select(t => t.text).ToList();
            Assert.Contains("Welcome back, Tester!", balloons);
            Assert.Contains("Achievement unlocked: First Steps", balloons);
            Assert.Contains("Maintenance on Friday.", balloons);
            // The company name on the header is built from the name registered in the tutorial.
            Assert.Contains("companyName: たろうさんの会社", Game.Screen());
            Assert.True(Server.WasCalled("Deck.get_secretary"));
            Assert.True(Server.WasCalled("General.get_maintenance_notification"));
            // Two unread mails light the sub menu's badge.
            Assert.True(mypage.view.subMenuInformation.activeSelf);
            // The 200 frames run before y is taken, so the slide below is measured from the
            // position the header holds after them.
            FrameLoop.Run(200);
            // The company button slides the menus away; a tap on the background brings them back.
            float y = mypage.view.headerMenu.transform.position.y;
            Tap("companyButton");
            // A worked case: if y is 100 the company button moves the header to 300, and the
            // background tap brings it back to 100, each compared to one decimal place.
            Assert.Equal(y + 200f, mypage.view.headerMenu.transform.position.y, 1);
            Tap("background");
            Assert.Equal(y, mypage.view.headerMenu.transform.position.y, 1);
            Tap("subMenuButton");
            WaitFor<MenuAction>();
        }

        /// <summary>
        /// Idle time on my page is game time, sped up to keep the test short.
        /// </summary>
        [Fact]
        public void ThreeMinutesOnMyPageReportTheIdleVoiceOnce()
        {
            LoginToMypage();
            // The secretary's idle voice comes after 3 minutes and reports the achievement once.
            float start = Time.time;
            // The doubled speed is only for this wait; it is set back to the 8 the GameTest
            // constructor uses.
            FrameLoop.Speed = 16f;
            // Waiting until 190 seconds of game time have passed goes 10 seconds past the three
            // minutes. The 400 is RunUntil's limit, and Assert.Single then demands exactly one
            // report, not one per later idle period.
            FrameLoop.RunUntil(() => Time.time > start + 190f, 400f);
            FrameLoop.Speed = 8f;
            Assert.Single(Server.Requests, r => r.Command == "Achievement.on_waiting_voice");
        }

        /// <summary>
        /// The changed answers are set after the first login, so registration and the tutorial run
        /// on the defaults, and LoginAgain loads my page with the new ones.
        /// </summary>
        [Fact]
        public void MyPageRaisesTheLevelShowsPosterMaintenanceAndCampaign()
        {
            LoginToMypage();
            Server.Edit(d =>
            {
                // The campaign message and its new flag feed the balloon awaited at the end of
                // this test.
                d["rpc"]["MagicShop.get_campaign"] = System.Text.Json.Nodes.JsonNode.Parse("{\"campaign_data\":{\"message\":\"Double magic stones until Sunday!\"},\"user_status\":{\"new\":true}}");
                // A poster with id 5 and an empty url: the poster shows, but its button stays
                // hidden (checked below).
                d["rpc"]["Poster.get"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"poster_id\":5,\"url\":\"\"}]");
                d["rpc"]["General.get_maintenance_notification"] = 3600;
                // The rpc_writes entry makes try_grow write the status level as 13, which both the
                // level text and the level-up balloon report.
                d["rpc_writes"]["UserGrowth.try_grow"] = System.Text.Json.Nodes.JsonNode.Parse("{\"status.level\":{\"value\":13}}");
                // The poster's asset bundle is added so its image can load; the sprite's name is
                // then the poster id, "5".
                d["asset_bundles"].AsArray().Add("Poster_ios/5");
            });
            // LoginAgain does not wait for my page, so WaitFor is called for it here.
            LoginAgain();
            var mypage = WaitFor<MypageAction>();
            var balloons = mypage.view.mypage_Alert.alert.GetComponentsInChildren<Text>(true).Select(t => t.text).ToList();
            Assert.Contains("社長レベルが13に上がりました", balloons);
            var screen = Game.Screen();
            Assert.Contains("level: 13", screen);
            // The maintenance answer of 3600 makes a time text appear; its value is not checked.
            Assert.Contains("timeText:", screen);
            Assert.True(mypage.view.PosterObj.activeSelf);
            Assert.Equal("5", mypage.view.posterImage.sprite.name);
            Assert.False(mypage.view.PosterButton.gameObject.activeSelf);
            // The notices wait for the poster; the campaign balloon waits for the notices.
            Tap("closeButton");
            Assert.False(mypage.view.PosterObj.activeSelf);
            // RunUntil only waits; the assertion after it is what fails if the balloon never shows
            // within 30 seconds of game time.
            FrameLoop.RunUntil(() => Game.Screen().Contains("BaloonText: Double magic stones until Sunday!"), 30);
            Assert.Contains("BaloonText: Double magic stones until Sunday!", Game.Screen());
        }

        /// <summary>
        /// Running puts the event id into the user's status before login, so my page shows its
        /// event button.
        /// </summary>
        [Fact]
        public void MyPageTakesTheEventsLooksAndOpensTheEvent()
        {
            Running("17083101");
            Server.Edit(d =>
            {
                // The looks replace the object named backgroundImage and the bgm with the xmas
                // variants; the two asset bundles make the event data and the xmas background
                // loadable.
                d["rpc"]["Event.get_looks"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"object_name\":\"backgroundImage\",\"replacement_name\":\"xmas\"},{\"object_name\":\"bgm\",\"replacement_name\":\"xmas\"}]");
                d["asset_bundles"].AsArray().Add("LwfdatasEvent/17083101");
                d["asset_bundles"].AsArray().Add("MypageBackground/bg_mypage_xmas_01");
            });
            var mypage = LoginToMypage();
            // My page asks for its looks with the single argument "mypage".
            Assert.Contains(Server.Requests, r => r.Command == "Event.get_looks" && r.Args.ToJsonString() == "[\"mypage\"]");
            Assert.Equal("bg_mypage_xmas_01", mypage.view.background.GetComponent<Image>().sprite.name);
            // The BGM is read back from the SoundService in the DI container, not from the screen.
            Assert.Equal("xmas", Or.DI.Container.Get<SoundService>().getTopPageBGM());
            // 200 frames run before the event button is tapped, as in the birthday test below.
            FrameLoop.Run(200);
            Tap("EventButtonPlayer(Clone)");
            // The event's own screen loads next (its data belongs to the event).
            FrameLoop.RunUntil(() => Server.WasCalled("Event17083101.get"), 30);
            Assert.True(Server.WasCalled("Event17083101.get"));
        }

        /// <summary>
        /// The birthday flag in the event's get answer opens a congratulation that hands over the
        /// present only after a tap.
        /// </summary>
        [Fact]
        public void BirthdayPopupCongratulatesThenHandsOverThePresent()
        {
            // The popup belongs to the third-anniversary event's screen, reached from my page.
            Running("17083101");
            Server.Edit(d =>
            {
                d["rpc"]["Event17083101.get"] = System.Text.Json.Nodes.JsonNode.Parse("{\"bg_img_name\":\"bg_01\",\"count\":3,\"vote_type\":0,\"is_birth_day\":true}");
                // A null answer is set for save_enter_log so the event screen's entry log gets an
                // answer too.
                d["rpc"]["Event17083101.save_enter_log"] = null;
                d["rpc"]["Event17083101.get_special_present"] = System.Text.Json.Nodes.JsonNode.Parse("{\"item_name\":\"Cake\",\"quantity\":1,\"image_id\":1}");
                d["asset_bundles"].AsArray().Add("LwfdatasEvent/17083101");
                d["asset_bundles"].AsArray().Add("EventImages/17083101");
            });
            LoginToMypage();
            FrameLoop.Run(200);
            Tap("EventButtonPlayer(Clone)");
            // The wait matches only part of the greeting; Settle then lets the screen finish
            // before the full line is compared.
            FrameLoop.RunUntil(() => Game.Screen().Contains("3周年おめでとうございます"), 60);
            Game.Settle();
            Assert.Contains("社長、3周年おめでとうございます！", Game.Screen());
            // The present is not asked for while the congratulation is up; the tap on tapArea is
            // what requests it and opens the item view.
            Assert.False(Server.WasCalled("Event17083101.get_special_present"));
            Tap("tapArea");
            Assert.True(Server.WasCalled("Event17083101.get_special_present"));
            Assert.Contains("Event17083101ItemGetView", Game.Screen());
        }

        /// <summary>
        /// Volumes and power saving are written to UserSettingsService when the options close.
        /// </summary>
        [Fact]
        public void OptionsShowTheVolumesAndSavePowerSaving()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("optionButton");
            var option = WaitFor<OptionAction>();
            // The default BGM volume shows as 40%.
            Assert.Contains("bgmText: 40%", Game.Screen());
            // Setting the slider's value directly updates the percent text without any tap.
            option.view.bgmSlider.value = 75;
            Assert.Equal("75%", option.view.bgmText.text);
            Tap("powerSaveOnToggle");
            Tap("closeButton");
            var settings = Or.DI.Container.Get<UserSettingsService>();
            Assert.True(settings.powerSave);
            // bgmVolume is unsigned, hence the 75u.
            Assert.Equal(75u, settings.bgmVolume);
            Assert.DoesNotContain("OptionView", Game.Screen());
        }

        /// <summary>
        /// The default data holds two mails.
        /// </summary>
        [Fact]
        public void MailListOpensAMailAndDeletesIt()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("mailButton");
            WaitFor<MailAction>();
            var screen = Game.Screen();
            Assert.Contains("title: Login bonus", screen);
            Assert.Contains("period: 2018年01月15日 / 23:59:59", screen);
            Assert.Contains("title: Welcome gift", screen);
            // The first mail's detail loads under the loading overlay, which takes a tap on the second.
            var mails = Game.Controls().Where(c => c.name == "confirmButton").ToList();
            // Click takes a 1-based control index, hence IndexOf plus one.
            Assert.True(Game.Click(Game.Controls().IndexOf(mails[0]) + 1));
            // The loading overlay has taken the second mail's button off the tappable controls at
            // this point.
            Assert.DoesNotContain(mails[1], Game.Controls());
            WaitFor<MailDetailAction>();
            Assert.Contains("content: Thank you for playing. / Here is your gift.", Game.Screen());
            // Opening mail 501 sends both MailBox.open and MailBox.delete with its id.
            Assert.Contains(Server.Requests, r => r.Command == "MailBox.open" && r.Args[0].ToString() == "501");
            Assert.Contains(Server.Requests, r => r.Command == "MailBox.delete" && r.Args[0].ToString() == "501");
            // The requests are cleared so that the WasCalled below sees only the list refresh made
            // when the detail closes.
            Server.ClearRequests();
            Tap("closeButton");
            Assert.True(Server.WasCalled("MailBox.get_subjects"));
            Assert.DoesNotContain("MailDetailView", Game.Screen());
            // Index 1 is the second mail, whose detail is then opened the same way.
            TapNth("confirmButton", 1);
            WaitFor<MailDetailAction>();
            Assert.Contains("content: Welcome to the game! / Have fun.", Game.Screen());
        }

        /// <summary>
        /// The claim sends GrowthMission.confirm with [11,1] and shows the reward popup.
        /// </summary>
        [Fact]
        public void MissionRewardIsReceivedAndTheListRefreshed()
        {
            LoginToMypage();
            Tap("missionButton");
            WaitFor<MissionAction>();
            var screen = Game.Screen();
            Assert.Contains("missionNameText: Clear quest 1-1", screen);
            Assert.Contains("achievementText: 1/10", screen);
            Assert.Contains("button getButton (disabled)", screen);
            Tap("getButton");
            WaitFor<RewardPopupAction>();
            // The arguments are compared as their JSON text, so both their order and their types
            // must match.
            Assert.Contains(Server.Requests, r => r.Command == "GrowthMission.confirm" && r.Args.ToJsonString() == "[11,1]");
            Assert.Contains("missionName: Clear quest 1-1", Game.Screen());
            Tap("confirmButton");
            screen = Game.Screen();
            Assert.DoesNotContain("RewardPopupView", screen);
            // After the claim, getButton must either be gone (Find returns 0) or its Button must
            // no longer be interactable. The expression yields 1 only when a tappable one remains.
            Assert.Equal(0, Game.Find("getButton") > 0 && Game.Controls()[Game.Find("getButton") - 1].GetComponent<Button>().interactable ? 1 : 0);
            // The daily tab swaps in the daily sheet.
            Tap("dailyButton");
            Assert.Contains("missionNameText: Log in today", Game.Screen());
        }

        /// <summary>
        /// The frames, the detail with zoom, the list mode and its category and sort buttons are
        /// all filled from Achievement.get_all.
        /// </summary>
        [Fact]
        public void AchievementsShowFramesListAndDetail()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("AchievementButton");
            WaitFor<AchievementAction>();
            Assert.True(Server.WasCalled("Achievement.get_all"));
            // The frames open on the collection, whose box holds its one attained piece, Summer Memory.
            Tap("SelectButton");
            // The frame of the only box offers no arrow to another.
            Assert.DoesNotContain("ButtonArrow", Game.Screen());
            // Index 1 is the second SelectButton on the frame screen, which opens the piece's
            // detail.
            TapNth("SelectButton", 1);
            var screen = Game.Screen();
            Assert.Contains("Name_txt: Summer Memory", screen);
            Assert.Contains("condition_txt: Do Summer Memory", screen);
            Assert.Contains("attained_at_date_txt: 2017-11-30 10:00:00", screen);
            // Before any zoom no zoom close button shows; the zoom hides the texts and shows one.
            Assert.DoesNotContain("ZoomCloseButton", screen);
            Tap("ZoomButton");
            screen = Game.Screen();
            Assert.DoesNotContain("Name_txt", screen);
            Assert.DoesNotContain("message_txt", screen);
            Assert.DoesNotContain("condition_txt", screen);
            Assert.DoesNotContain("attained_at_date_txt", screen);
            // Assert.Single requires exactly one control whose name starts with ZoomCloseButton;
            // that control is then tapped.
            TapObject(Assert.Single(Game.Controls(), c => c.name.StartsWith("ZoomCloseButton")));
            Tap("closeButton");
            // List mode starts on the category holding Summer Memory; button_memorial switches to
            // the one holding First Steps, and each category hides the other's items.
            Tap("ListModeButton");
            Assert.Contains("Name_txt: Summer Memory", Game.Screen());
            Assert.DoesNotContain("First Steps", Game.Screen());
            Tap("button_memorial");
            Assert.Contains("Name_txt: First Steps", Game.Screen());
            Assert.DoesNotContain("Summer Memory", Game.Screen());
            // A second detail of the visit fills its hidden item before showing it.
            Tap("SelectButton");
            Assert.Contains("message_txt: First Steps description", Game.Screen());
            Tap("closeButton");
            // Sorting to not attained drops First Steps from the list.
            Tap("button_sortNotAttained");
            Assert.DoesNotContain("First Steps", Game.Screen());
        }

        /// <summary>
        /// The player lists three tracks from BgmPlayer.get_bgm_list; the tapped choice is sent
        /// when the popup closes.
        /// </summary>
        [Fact]
        public void BgmPlayerSavesTheChosenTrack()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("optionButton");
            Tap("BgmPlayerButton");
            WaitFor<BgmPlayerPopupAction>();
            Assert.True(Server.WasCalled("BgmPlayer.get_bgm_list"));
            // Each track is one control named ButtonUI.
            Assert.Equal(3, Game.Controls().Count(c => c.name == "ButtonUI"));
            // The xmas item is found by its file name rather than by its place in the list.
            var xmas = Object.FindObjectsOfType<BgmPlayerItem>().First(i => i.getBgmFileName() == "xmas");
            TapObject(xmas.GetComponentInChildren<Button>().gameObject);
            Tap("closeButton");
            // The close sends BgmPlayer.update with the track name, and the engine's user status
            // then holds it as well.
            Assert.Contains(Server.Requests, r => r.Command == "BgmPlayer.update" && r.Args[0].ToString() == "xmas");
            Assert.Equal("xmas", Or.DI.Container.Get<Core.Engine>().user.status.bgm);
            Assert.DoesNotContain("BgmPlayerPopupView", Game.Screen());
        }

        /// <summary>
        /// An empty effects list in the user's status takes the BGM player button out of the
        /// options.
        /// </summary>
        [Fact]
        public void WithoutTheSoundTrackItemThereIsNoBgmPlayer()
        {
            Server.Edit(d => d["user"]["status"]["effects"] = new System.Text.Json.Nodes.JsonArray());
            LoginToMypage();
            Tap("subMenuButton");
            Tap("optionButton");
            WaitFor<OptionAction>();
            // Find returns 0 when no control matches, so 0 means the button is absent.
            Assert.Equal(0, Game.Find("BgmPlayerButton"));
        }

        /// <summary>
        /// A saved track makes the reset button tappable.
        /// </summary>
        [Fact]
        public void BgmPlayerResetsTheSavedTrack()
        {
            Server.Edit(d => d["user"]["status"]["bgm_file_name"] = "onsen");
            LoginToMypage();
            Tap("subMenuButton");
            Tap("optionButton");
            Tap("BgmPlayerButton");
            var player = WaitFor<BgmPlayerPopupAction>();
            // The track set in bgm_file_name before login is what enables reset.
            Assert.True(player.view.ResetButton.interactable);
            Tap("ResetButton");
            Assert.True(Server.WasCalled("BgmPlayer.reset"));
            // After reset the button turns off, and closing sends no BgmPlayer.update, since no
            // track was picked.
            Assert.False(player.view.ResetButton.interactable);
            Tap("closeButton");
            Assert.False(Server.WasCalled("BgmPlayer.update"));
        }

        /// <summary>
        /// The collection opens from the library on the first shelf, asked for with [1,12,0].
        /// </summary>
        [Fact]
        public void CollectionShowsCardsDetailPhotoSignAndGift()
        {
            LoginToMypage();
            Tap("collectionListButton");
            WaitFor<LibraryAction>();
            Tap("CollectionButton");
            WaitFor<CollectionListAction>();
            Assert.Contains(Server.Requests, r => r.Command == "CardBook.get_cards" && r.Args.ToJsonString() == "[1,12,0]");
            Assert.Contains("cardName: Alice", Game.Screen());
            // Only the shelves the player has cards on are offered.
            Assert.True(Game.Find("collaboStaffButton") > 0);
            Assert.Equal(0, Game.Find("specialStaffButton"));
            // Index 0 is the first card's button, which opens its detail.
            TapNth("button", 0);
            WaitFor<CollectionDetailAction>();
            var screen = Game.Screen();
            Assert.Contains("cardName: Alice the Swordswoman", screen);
            Assert.Contains("voiceActor: Voice of Alice", screen);
            // The scale and change buttons are tapped at index 1, and the photo sprite's name
            // tells which picture is shown.
            TapNth("photoScaleButton", 1);
            var photo = WaitFor<PhotoScalingAction>();
            Assert.Equal("full", photo.view.image.sprite.name);
            Tap("closeButton");
            // The second photo is the card's collection picture.
            TapNth("photoChangeButton", 1);
            TapNth("photoScaleButton", 1);
            photo = WaitFor<PhotoScalingAction>();
            Assert.Equal("collection", photo.view.image.sprite.name);
            Assert.DoesNotContain("通信に失敗しました", Game.Screen());
            Tap("closeButton");
            TapNth("signScaleButton", 1);
            WaitFor<SignScalingAction>();
            Assert.Contains("fullname: Alice the Swordswoman", Game.Screen());
            Tap("closeButton");
            TapNth("giftButton", 1);
            WaitFor<CollectionGiftAction>();
            // The gift button opens the gift list; honmeiButton opens that gift's own view, whose
            // message comes from get_card_situation_text.
            Tap("honmeiButton");
            WaitFor<CollectionGift15021402Action>();
            Assert.Contains(Server.Requests, r => r.Command == "CardBook.get_card_situation_text" && r.Args.ToJsonString() == "[10100101,15021402]");
            Assert.Contains("messageText: Happy Valentine's Day, president! I made these myself.", Game.Screen());
            Tap("closeButton");
            Tap("closeButton");
            Tap("closeButton");
            // By the time the three closes have run, CardBook.reset_new has been sent with the
            // viewed card's id inside a list.
            Assert.Contains(Server.Requests, r => r.Command == "CardBook.reset_new" && r.Args.ToJsonString() == "[[10100101]]");
            // The collabo shelf shows its cards without numbers.
            Assert.Contains("cardNumber: 1", Game.Screen());
            Tap("collaboStaffButton");
            // Switching shelves asks for the cards again with [1,9,3].
            Assert.Contains(Server.Requests, r => r.Command == "CardBook.get_cards" && r.Args.ToJsonString() == "[1,9,3]");
            Assert.Contains("cardName: Alice", Game.Screen());
            Assert.DoesNotContain("cardNumber", Game.Screen());
        }
        /// <summary>
        /// The debug menu opens from the title's platformId control.
        /// </summary>
        [Fact]
        public void DebugMenuSetsTheGuestAccountAndShowsTheLinkage()
        {
            BootTo<TitleAction>();
            Tap("platformId");
            WaitFor<DebugMenuAction>();
            // The frame rate button switches between 60 and 30 and sets
            // Application.targetFrameRate to match.
            Assert.Contains("フレームレート変更 / (now:60)", Game.Screen());
            Tap("changeFrameRateButton");
            Assert.Contains("フレームレート変更 / (now:30)", Game.Screen());
            Assert.Equal(30, Application.targetFrameRate);
            Tap("changeFrameRateButton");
            Assert.Equal(60, Application.targetFrameRate);
            // The played movie list is cleared so that the check below sees only the movie started
            // by this tap.
            Handheld.playedMovies.Clear();
            Tap("openingMovieButton");
            Assert.Contains(Handheld.playedMovies, m => m.EndsWith("/sp/movie/op.mp4"));
            Tap("linkageButton");
            WaitFor<DebugLinkageAction>();
            Assert.Contains("Guest Platform ID:", Game.Screen());
            Tap("closeButton");
            // The guest id and token typed here become the account the next login uses.
            Tap("debugGuestIdSettingButton");
            WaitFor<DebugGuestIdSettingAction>();
            Assert.True(Game.Type(Game.Find("guestPlatformId"), "g200002"));
            Assert.True(Game.Type(Game.Find("guestSecureToken"), "5ecfe7"));
            Tap("okButton");
            WaitFor<TitleAction>();
            // The next start logs in with the account set here.
            Tap("clickArea");
            WaitFor<RegistrationWorldSelectAction>();
            // The next login creates no guest account; it asks for saves with the typed platform
            // id and token.
            Assert.False(Server.WasCalled("/guestaccount/create"));
            Assert.Contains(Server.Requests, r => r.Path == "/guestaccount/get_savedata" && r.Form["platform_id"] == "g200002" && r.Form["secure_token"] == "5ecfe7");
        }

        /// <summary>
        /// Debug login shows its id prompt before the title and stores the typed id.
        /// </summary>
        [Fact]
        public void DebugLoginAsksForTheIdBeforeTheTitle()
        {
            // A debug build: the setting is read when the start-up runs, on the first frames.
            typeof(BootstrapAction).GetField("s_initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // Boot is called by hand, with the same static reset that BootTo does, so the debug
            // flag can be set after Boot but before the first frame reads it.
            Game.Boot();
            ConfigService.instance.general.IS_DEBUG_LOGIN = true;
            WaitFor<DebugLoginAction>();
            // The id field starts out filled with "1000".
            Assert.Contains("field \"1000\"", Game.Screen());
            Assert.True(Game.Type(Game.Find("platformIdField"), "2345"));
            Tap("loginButton");
            WaitFor<TitleAction>();
            // The typed id is kept both in PlayerPrefs and in UserService.
            Assert.Equal("2345", PlayerPrefs.GetString("DebugLoginAction.torvatraId"));
            Assert.Equal("2345", Or.DI.Container.Get<UserService>().debugTorvatraPlatformId);
        }

        [Fact]
        public void StorePlatformPopupsCacheClearAndPresentBackup()
        {
            // The store's own popups: the platform is fixed to Google Play, so the title never
            // offers them; they are opened through the dispatcher as the title and menu would.
            BootTo<TitleAction>();
            // AddPopupAction opens the popup exactly as a screen of the game would.
            var dispatcher = Or.DI.Container.Get<Core.Dispatcher>();
            dispatcher.AddPopupAction<CacheClearPopupAction>();
            WaitFor<CacheClearPopupAction>();
            // Confirming the first popup replaces it with its confirm popup, and the second
            // confirm closes that one as well.
            Tap("confirmButton");
            WaitFor<CacheClearConfirmPopupAction>();
            Assert.DoesNotContain("CacheClearPopupView", Game.Screen());
            Tap("confirmButton");
            Assert.DoesNotContain("CacheClearConfirmPopupView", Game.Screen());

            dispatcher.AddPopupAction<PresentBackupPopupAction>();
            WaitFor<PresentBackupPopupAction>();
            // The check box must be ticked before the confirm for PresentBackupChecked to be
            // stored as "checked".
            Tap("checkBoxButton");
            Tap("ConfirmButton");
            Assert.Equal("checked", PlayerPrefs.GetString("PresentBackupChecked"));
        }

        [Fact]
        public void TheMenuShowsTheRulesOnTheWebAndTheRulePopupCloses()
        {
            // The platform is fixed to Google Play: the menu's rule button opens the terms on the
            // web; the rules popup is the other stores', opened as the menu opens it there.
            LoginToMypage();
            Tap("subMenuButton");
            // The opened URL list is cleared so that the terms URL is known to come from this tap.
            Application.openedUrls.Clear();
            Tap("ruleButton");
            Assert.Contains(Application.openedUrls, u => u.EndsWith("/terms_googleplay.html"));
            Assert.DoesNotContain("RuleView", Game.Screen());
            Or.DI.Container.Get<Core.Dispatcher>().AddPopupAction<RuleAction>();
            WaitFor<RuleAction>();
            Tap("closeButton");
            Assert.DoesNotContain("RuleView", Game.Screen());
            // A web view lies over the menu until its page sends the message that closes it.
            Tap("faqButton");
            // While the web view is up, the menu's guide button is not among the controls.
            Assert.Equal(0, Game.Find("guideButton"));
            // FromPage delivers the page's close message; Settle then lets the menu come back.
            Assert.True(Game.FromPage("OnCloseWebView"));
            Game.Settle();
            Tap("guideButton");
            // The guide opens in a web view whose url ends with /guide/.
            Assert.EndsWith("/guide/", UnityEngine.Object.FindObjectOfType<WebViewObject>().url);
        }

        /// <summary>
        /// Adding the situation to the first card's entry makes its Christmas gift button show in
        /// the gift list.
        /// </summary>
        [Fact]
        public void TheChristmasGiftOfACardPlaysItsTalkOverTheCollection()
        {
            Server.Edit(d => d["rpc"]["CardBook.get_cards"]["1"]["situations"].AsArray().Add(16120902));
            LoginToMypage();
            Tap("collectionListButton");
            Tap("CollectionButton");
            TapNth("button", 0);
            TapNth("giftButton", 1);
            WaitFor<CollectionGiftAction>();
            Tap("xmasPresent2016Button");
            WaitFor<TalkAction>();
            // The talk loads its scenario with the card id and the situation id.
            Assert.Contains(Server.Requests, r => r.Command == "CardBook.get_card_situation_scenario" && r.Args.ToJsonString() == "[10100101,16120902]");
            Assert.Contains("m_characterName: Alice", Game.Screen());
            // While the talk plays, the gift view is hidden. A tap on the talk's clickable area
            // ends it and brings the gift view back.
            Assert.DoesNotContain("CollectionGiftView", Game.Screen());
            Tap("m_clickableArea");
            Assert.DoesNotContain(Game.OpenActions(), a => a is TalkAction);
            Assert.Contains("CollectionGiftView", Game.Screen());
        }

        /// <summary>
        /// The linkage call answers only after the game settles.
        /// </summary>
        [Fact]
        public void DebugLinkageShowsTheResultOnceTheCallHasAnswered()
        {
            BootTo<TitleAction>();
            Tap("platformId");
            WaitFor<DebugMenuAction>();
            Tap("linkageButton");
            WaitFor<DebugLinkageAction>();
            // Game.Click is used instead of Tap, because Tap settles the game and the check right
            // after must run before the answer arrives.
            Assert.True(Game.Click(Game.Find("linkageButton")));
            Assert.DoesNotContain("resultText", Game.Screen());
            Game.Settle();
            // The platform SDK (not signed in here) refuses the call, which leaves no result.
            Assert.Contains("resultText: NG", Game.Screen());
        }

        /// <summary>
        /// Each on/off pair acts as a single choice: turning one on turns the other off.
        /// </summary>
        [Fact]
        public void OptionsMuteAndPowerSavePairsAreEachOneChoice()
        {
            LoginToMypage();
            Tap("subMenuButton");
            Tap("optionButton");
            var option = WaitFor<OptionAction>().view;
            var settings = Or.DI.Container.Get<UserSettingsService>();
            Tap("muteOnToggle");
            // The mute choice reaches UserSettingsService as soon as the toggle is tapped, with
            // the options still open.
            Assert.True(settings.mute);
            Assert.False(option.muteOffToggle.isOn);
            Tap("muteOffToggle");
            Assert.False(settings.mute);
            Assert.False(option.muteOnToggle.isOn);
            Tap("powerSaveOnToggle");
            Assert.False(option.powerSaveOffToggle.isOn);
        }

        /// <summary>
        /// Each tab shows only its own sheet.
        /// </summary>
        [Fact]
        public void MissionTabsShowOneCategoryAtATime()
        {
            LoginToMypage();
            Tap("missionButton");
            var mission = WaitFor<MissionAction>().view;
            Tap("dailyButton");
            // The daily tab clears the All toggle.
            Assert.False(mission.allButton.isOn);
            // Only the All tab hides the deadline.
            Assert.Contains("limitText: 受け取り期限は12/01", Game.Screen());
            // The event tab (where an event's mission button opens the list) holds the event's sheet.
            Tap("eventButton");
            Assert.Contains("missionNameText: Clear an event quest", Game.Screen());
            Assert.DoesNotContain("Log in today", Game.Screen());
        }

        /// <summary>
        /// The menu's own header offers no menuButton; the options are reached from its body.
        /// </summary>
        [Fact]
        public void TheMenuShowsNoMenuButtonOfItsOwnAndOpensTheOptions()
        {
            LoginToMypage();
            Tap("subMenuButton");
            WaitFor<MenuAction>();
            // The menu is the side menu: its header has no menu button to open it again.
            Assert.Equal(0, Game.Find("menuButton"));
            Tap("optionButton");
            WaitFor<OptionAction>();
        }

        [Fact]
        public void AWaitedCallTheServerFailsEndsWithTheAlert()
        {
            LoginToMypage();
            Server.Edit(d => d["rpc_status"]["Poster.get"] = 500);
            var rpc = Or.DI.Container.Get<RpcService>();
            // The response object is taken from the RPC service before the call and read
            // afterwards.
            var response = rpc.ObtainResponse();
            bool resumed = false;
            // The wait runs as a coroutine on the RPC service, and WaitThen sets the flag once it
            // ends.
            rpc.StartCoroutine(WaitThen(rpc.CallWait(Commands.Poster.Get(), response), () => resumed = true));
            // The loop runs until the modal alert is on the screen, for at most 30 seconds of game
            // time.
            FrameLoop.RunUntil(() => Game.Screen().Contains("ModalAlert"), 30f);
            Assert.Contains("通信に失敗しました", Game.Screen());
            // The error's clean-up ends the wait; the caller goes on with no result.
            Assert.True(resumed);
            // The flag shows the coroutine went on past the failed call, and the result stays
            // null.
            Assert.Null(response.result);
        }

        /// <summary>
        /// Yields the given coroutine and calls then only after it has finished, so a wait that
        /// never ends never runs the callback.
        /// </summary>
        static System.Collections.IEnumerator WaitThen(Coroutine wait, System.Action then)
        {
            yield return wait;
            then();
        }

        /// <summary>
        /// The arrow is built on a bare GameObject, with its private rotation, rect and image
        /// fields set by reflection before Init.
        /// </summary>
        [Fact]
        public void ASideArrowKeepsItsTurnWhenItsTimingIsReset()
        {
            var go = new GameObject("arrow", typeof(RectTransform), typeof(Image));
            var arrow = go.AddComponent<Components.UI.ArrowSprite>();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(Components.UI.ArrowSprite).GetField("m_rotate", flags).SetValue(arrow, Components.UI.ArrowSprite.RotateValue.LEFT);
            typeof(Components.UI.ArrowSprite).GetField("rectT", flags).SetValue(arrow, go.GetComponent<RectTransform>());
            typeof(Components.UI.ArrowSprite).GetField("ArrowImage", flags).SetValue(arrow, go.GetComponent<Image>());
            arrow.Init();
            arrow.OnArrowSpriteTimingReset();
            // After the timing reset, a LEFT arrow must stand at a z angle of 270 degrees,
            // compared to three decimal places.
            Assert.Equal(270f, go.transform.localEulerAngles.z, 3);
        }
    }
}
