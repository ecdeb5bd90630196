/*
 * Maps a message key to display text in Traditional Chinese, Japanese or English. getString takes
 * the language from the save settings and defaults to English when no save object exists.
 * getStringWithLang picks one of three switch tables by language and returns String.Empty for any
 * key that table lacks, with no fallback to another table. Some strings are composite format
 * strings with {n} placeholders that callers fill. The key texts used in CGooglePlayGameMgr's wait
 * and error boxes are among them.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds no state, so all lookups go through the two static methods and may be called from
/// anywhere, including before a save exists.
/// </summary>
public class CMultiLangMgr
{
    /// <summary>
    /// The language is read from the save on each call, so changing Setting.Language affects the
    /// very next lookup without any cache to clear.
    /// </summary>
    public static string getString(string ID)
    {
        // English is the default when no save object has been created yet, e.g. for a network
        // error box shown before the save is loaded.
        ELanguage lang = ELanguage.en;
        if (CGlobalMgr.SaveMgr.saveObjExist())
        {
            lang = CGlobalMgr.SaveMgr.saveData.Setting.Language;
        }
        // Passes the chosen language on; callers needing a fixed language can call
        // getStringWithLang directly.
        return getStringWithLang(ID, lang);
    }

    /// <summary>
    /// Keys must match exactly, spelling included (e.g. "_mess_purchase_confrim"). Only zh_tw and
    /// jp have their own tables; any other ELanguage value, en included, uses the English table.
    /// </summary>
    public static string getStringWithLang(string ID, ELanguage lang)
    {
        if (lang == ELanguage.zh_tw)
        {
            // A key missing here falls to the String.Empty return below rather than to English, so
            // each new key must be added to all three tables.
            switch (ID)
            {
                // These four keys are the network-failure and sign-in, sign-out and save-sync wait
                // texts that CGooglePlayGameMgr shows.
                case "_error_network_error":
                    return "連線失敗。請檢查網路連線！";
                case "_wait_gpg_logining":
                    return "登入中";
                case "_wait_gpg_logouting":
                    return "登出中";
                case "_wait_gpg_syncing_save":
                    return "正在同步存檔資料";
                case "_wait_fb_posting":
                    return "發佈中";
                // Errors for entering a redeem code: bad format, generic error, maintenance,
                // already used, and used-or-invalid.
                case "_error_entry_format_error":
                    return "輸入序號錯誤！";
                case "_error_code_error":
                    return "錯誤！";
                case "_error_server_maintenance":
                    return "伺服器維護中";
                case "_error_code_used":
                    return "序號已使用！";
                case "_error_code_used_or_error":
                    return "輸入序號錯誤或已使用！";
                // Bits balance errors, for too few and for too many.
                case "_error_not_enough_bits":
                    return "Bits 不足！";
                case "_error_bits_overflow":
                    return "Bits 過量！";
                // Phrased as a yes/no question in every table, so it suits a YES_NO box rather
                // than an OK box.
                case "_error_save_corrupted":
                    return "存檔出錯！是否重新建立存檔？";
                case "_mess_wait":
                    return "請等待";
                case "_mess_purchase_succeed":
                    return "購買成功！";
                case "_mess_purchase_failed":
                    return "購買失敗！";
                // {0} is a composite-format placeholder, e.g. formatting with "Premium" puts that
                // name into the confirmation; a string without placeholders can be shown as is.
                case "_mess_purchase_confrim":
                    return "確認購買{0}？";
                case "_mess_rank_lock_FREE":
                    return "已到達免費版等級上限！是否前往商店購買完整版？";
                case "_mess_need_to_unlock_mode":
                    return "請購買完整版以開放Mode";
                case "_mess_shareFB_succeed":
                    return "發文成功!";
                case "_mess_shareFB_failed":
                    return "發文失敗";
                // The rank of 20 is written into the text in all three tables, so changing that
                // threshold means editing each translation too.
                case "_mess_lock_extra":
                    return "提升至等級20以開放Extra。";
                case "_mess_lock_event":
                    return "Event會在未來開放。";
                case "_mess_owned":
                    return "已購買";
                case "_mess_wait_purchase":
                    return "請耐心等候確認購買";
                case "_mess_enter_intro":
                    return "是否進入遊戲介紹?";
                case "_mess_apply_setting":
                    return "應用設定?";
                case "_mess_go_to_shop":
                    return "前往商店購買?";
                // {0} takes the rank number that unlocks the item, e.g. 15 gives a text naming
                // Rank 15.
                case "_mess_unlock_by_up_rank":
                    return "在Rank {0}解鎖";
                case "_mess_unlock_by_share":
                    return "以分享解鎖";
                case "_mess_exit_confrim":
                    return "確認退出?";
                // The logout confirmation warns that achievements, leaderboards and cloud services
                // become unavailable; the sync confirmation says the save becomes bound to the
                // account.
                case "_mess_logout_confrim":
                    return "確認登出? 成就、排行榜和雲端服務將會不可用";
                case "_mess_setSync_confrim":
                    return "使用同步功能後，存檔會綁定帳號。確認要開啟?";
                case "_mess_share_message":
                    return "節奏遊戲 Dynamix!";
                case "_mess_unsyn":
                    return "如音樂與譜面不同步，可以在設定調整時間校對值";
                // Tells the user that the sync-on setting blocks turning auto-login off.
                case "_mess_AutoSync_AutoLog":
                    return "開啟存檔同步時，此項目不能關閉。";
                case "_mess_save_recreate_confirm":
                    return "確認重新建立存檔？資料將會清除";
                case "_mess_sync_retry":
                    return "進度同步失敗，是否重試？";
                case "_mess_open_cloud_sync_tip":
                    return "是否開啟雲端存檔同步？";
                // Redeem-result texts: {0} is the Bits amount, or the name of the added package or
                // item. In this table the package and item texts are identical.
                case "_mess_code_added_bit":
                    return "已增加{0}Bits";
                case "_mess_code_added_package":
                    return "已增加{0}";
                case "_mess_code_added_item":
                    return "已增加{0}";
                case "_mess_code_added_premium":
                    return "升級為Premium";
                case "_mess_code_added_rank":
                    return "已修正Rank";
                // Four arguments: {0} and {1} go before and inside the brackets, {2} is the grade,
                // and {3:0000000} pads the score with zeros to seven digits, e.g. 987654 becomes
                // "0987654". Larger numbers print in full because this custom format pads but
                // never truncates. The _pure variant is the same text without the link and hashtag
                // lines.
                case "_article_screenShot_share":
                    return "在樂曲{0}[{1}]中取得{2} Grade。分數 {3:0000000}\nhttp://dl.rhythm.example\n#Dynamix";
                case "_article_screenShot_share_pure":
                    return "在樂曲{0}[{1}]中取得{2} Grade。分數 {3:0000000}";
                // In this table the setting labels have a space between every character; the
                // Japanese and English labels are written normally.
                case "_setting_BGA_Enable":
                    return "開 啟 背 景 動 畫";
                case "_setting_Effect_Enable":
                    return "開 啟 打 擊 效 果";
                case "_setting_calibration":
                    return "譜 面 時 間 校 準 值";
                case "_setting_GPG_Autologin":
                    return "自 動 登 入 Google 帳 號";
                case "_setting_GPG_AutoSync":
                    return "雲 端 同 步 存 檔";
                case "_setting_introduction":
                    return "遊 戲 玩 法 介 紹";
                case "_setting_restore_purchase":
                    return "恢 復 購 買 內 容";
                case "_setting_download_all":
                    return "下 載 全 部 資 料 包";
                case "_setting_clear_all":
                    return "清 除 全 部 已 下 載 資 料 包";
                // Sync and upgrade texts, including the iCloud sign-in prompt and the question of
                // whether to continue a purchase after a failed sync.
                case "_error_plz_upgrade_to_sync":
                    return "請更新遊戲以同步進度";
                case "_error_sync_fail":
                    return "進度同步失敗";
                case "_mess_plz_login_iCloud":
                    return "請登入iCloud以同步存檔";
                case "_mess_sync_fail_buy":
                    return "進度同步失敗，是否繼續？";
                // Version check, file check and download progress texts; "_mess_download_song"
                // takes the song name in {0}.
                case "_mess_checking_server_version":
                    return "正在檢查系統版本...";
                case "_mess_check_file":
                    return "正在檢查資料完整性...";
                case "_mess_downloading":
                    return "下載中...";
                case "_mess_downloading_tip":
                    return "可在setting下載全部遊戲內容";
                case "_mess_download_alldata":
                    return "確認下載所有資料";
                case "_mess_clear_alldata":
                    return "確認清除所有已下載資料 （玩家紀錄不會被刪除）";
                case "_mess_download_song":
                    return "確認下載歌曲 {0}";
                // The plain download failure ends in a retry question; the essential variant has
                // none and says the game can be played offline once the data packs are downloaded.
                case "_error_download_fail":
                    return "下載失敗！ 請檢查你的網絡連線和儲存空間，是否重試？";
                case "_error_download_fail_essential":
                    return "下載失敗！請檢查你的網絡連線和儲存空間，資料包下載完成後可以離線遊玩。";
                case "_error_plz_upgrade":
                    return "請更新遊戲程式。";
                case "_mess_download_complete":
                    return "下載完成！";
                case "_mess_clear_complete":
                    return "清除完成！";
                // Contains a <color="cyan"> rich-text tag and a \n line break, so both must
                // survive any edit of the text.
                case "_mess_shop_avator_desc":
                    return "選擇角色輔助遊戲，按<color=\"cyan\">詳細</color>查看角色能力\n（點擊選曲畫面中的角色更換角色）";
            }
        }
        else if (lang == ELanguage.jp)
        {
            // The Japanese table has the same key set as the Chinese one; where a text has
            // placeholders, each uses the same argument numbers.
            switch (ID)
            {
                case "_error_network_error":
                    return "接続が失敗しました。回線やプロキシの状態を調べてください。";
                case "_wait_gpg_logining":
                    return "ログインしています";
                case "_wait_gpg_logouting":
                    return "ログアウトしています";
                case "_wait_gpg_syncing_save":
                    return "セーブファイルを同期しています…";
                case "_wait_fb_posting":
                    return "投稿しています…";
                case "_error_entry_format_error":
                    return "シリアルコードが無効です。";
                case "_error_code_error":
                    return "エラー発生しました。";
                case "_error_server_maintenance":
                    return "只今メンテナンスのため、サービスを一時停止しております。";
                case "_error_code_used":
                    return "このシリアルコードはもう使われました。";
                // Here the format-error key and the used-or-invalid key share one sentence, so the
                // user cannot tell the two cases apart.
                case "_error_code_used_or_error":
                    return "シリアルコードが無効です。";
                case "_error_not_enough_bits":
                    return "Bitsが足りません。";
                case "_error_bits_overflow":
                    return "Bitsが多すぎます。";
                case "_error_save_corrupted":
                    return "セーブエラー発生しました。新しいセーブデータを作りますか？";
                case "_mess_wait":
                    return "少々お待ちください…";
                case "_mess_purchase_succeed":
                    return "購入成功しました。";
                case "_mess_purchase_failed":
                    return "購入失敗しました。";
                case "_mess_purchase_confrim":
                    return "{0}を購入しますか？";
                case "_mess_rank_lock_FREE":
                    return "フリーバージョンでのレベル上限に達しました。プレミアムバージョンを購入する事をおすすめします。";
                case "_mess_need_to_unlock_mode":
                    return "このモードを遊ぶにはプレミアムバージョンの購入が必要です。";
                case "_mess_shareFB_succeed":
                    return "投稿しました。";
                case "_mess_shareFB_failed":
                    return "投稿が失敗しました。";
                case "_mess_lock_extra":
                    return "エクストラモードはレベル20で開放します。";
                case "_mess_lock_event":
                    return "イベントモードは只今準備中です。";
                case "_mess_owned":
                    return "既に購入しました。";
                case "_mess_wait_purchase":
                    return "少々お待ちください…";
                case "_mess_enter_intro":
                    return "ゲーム紹介をはじめますか？";
                case "_mess_apply_setting":
                    return "設定を更新しますか？";
                case "_mess_go_to_shop":
                    return "ストアへ行きますか？";
                case "_mess_unlock_by_up_rank":
                    return "Rank {0}にで開放します。";
                case "_mess_unlock_by_share":
                    return "シェアで開放します。";
                case "_mess_exit_confrim":
                    return "このゲームから退出しますか？";
                case "_mess_logout_confrim":
                    return "ログアウトしてもよろしいですか？成就、リーダーボードとクラウドサービスが利用できなくなります。";
                case "_mess_setSync_confrim":
                    return "同期を使用した後、セーブファイルは、アカウントをロックされます。  してもよろしいですか？";
                case "_mess_share_message":
                    return "リズムゲーム　ダイナミックス！";
                case "_mess_unsyn":
                    return "もし音楽と譜面がズレましたら、設定にで校正できます。";
                case "_mess_AutoSync_AutoLog":
                    return "自動同期がオンになっている間は、AutoLogをオフにすることはできません。";
                case "_mess_save_recreate_confirm":
                    return "新しいセーブデータを作りますか？既存のデータが消去されます。ご確認をお願いします。";
                case "_mess_sync_retry":
                    return "セーブの同期が失敗しました。リトライしてみますか？";
                case "_mess_open_cloud_sync_tip":
                    return "クラウド同期でデータをバックアップしますか？";
                case "_mess_code_added_bit":
                    return "Bits が {0} 個増えました。";
                case "_mess_code_added_package":
                    return "{0} が使用可能となっています。";
                case "_mess_code_added_item":
                    return "{0} が使用可能となっています。";
                case "_mess_code_added_premium":
                    return "プレミアムになりました。";
                case "_mess_code_added_rank":
                    return "ランクを修正しました。";
                // Unlike the other tables, the link here follows the score on the same line after
                // a space, with only the hashtag on a new line.
                case "_article_screenShot_share":
                    return "{0}[{1}]で{2}ランク、{3:0000000}点を獲得しました。 http://dl.rhythm.example\n#Dynamix";
                case "_article_screenShot_share_pure":
                    return "{0}[{1}]で{2}ランク、{3:0000000}点を獲得しました。";
                // Japanese setting labels carry no extra spacing, unlike the Chinese ones.
                case "_setting_BGA_Enable":
                    return "背景アニメーションをONする";
                case "_setting_Effect_Enable":
                    return "ヒットエフェクトをONする";
                case "_setting_calibration":
                    return "判定調整";
                case "_setting_GPG_Autologin":
                    return "Googleにオートログインします";
                case "_setting_GPG_AutoSync":
                    return "セーブをクラウドで同期します";
                case "_setting_introduction":
                    return "遊び方";
                case "_setting_restore_purchase":
                    return "購入を復元します";
                case "_setting_download_all":
                    return "すべてのデータをダウンロードする";
                case "_setting_clear_all":
                    return "すべてのデータを削除する";
                case "_error_plz_upgrade_to_sync":
                    return "ゲームを更新してください。";
                case "_error_sync_fail":
                    return "セーブの同期が失敗しました。";
                case "_mess_plz_login_iCloud":
                    return "セーブ同期するためiCloudにログインしてくさい。";
                case "_mess_sync_fail_buy":
                    return "セーブの同期が失敗しました。まだ購入を続きますか？";
                case "_mess_checking_server_version":
                    return "ゲームバージョンを確認しています…";
                case "_mess_check_file":
                    return "ファイルの完全性を確認しています…";
                case "_mess_downloading":
                    return "ダウンロード中…";
                case "_mess_downloading_tip":
                    return "settingで全てのゲームデータをダウンロードすることができます";
                case "_mess_download_alldata":
                    return "すべてのデータをダウンロードしますか？";
                case "_mess_clear_alldata":
                    return "ダウンロードしたすべてのデータを削除してもよろしいですか？（プレイヤーデータは削除されません）";
                case "_mess_download_song":
                    return "{0} をダウンロードしますか？";
                case "_error_download_fail":
                    return "ダウンロードが失敗しました。回線の状態やストレージの容量を調べてください。リトライしてみますか？";
                case "_error_download_fail_essential":
                    return "ダウンロードが失敗しました。回線の状態やストレージの容量を調べてください。同期した後オフラインモードで遊ぶことができます。";
                case "_error_plz_upgrade":
                    return "アップデートを行ってください。";
                case "_mess_download_complete":
                    return "ダウンロードが完成しました。";
                case "_mess_clear_complete":
                    return "削除が完成しました。";
                // Same meaning as the Chinese entry, but with no color tag, so nothing is
                // highlighted here.
                case "_mess_shop_avator_desc":
                    return "手伝うキャラを選ぶ、詳細で能力を確認する\n(曲画面のキャラをクリックしてキャラを変更する)";
            }
        }
        else
        {
            // The English table also serves every ELanguage value other than zh_tw and jp.
            switch (ID)
            {
                case "_error_network_error":
                    return "Network failure.";
                case "_wait_gpg_logining":
                    return "Logging in";
                case "_wait_gpg_logouting":
                    return "Logging out";
                case "_wait_gpg_syncing_save":
                    return "Syncing save data";
                case "_wait_fb_posting":
                    return "Posting";
                case "_error_entry_format_error":
                    return "Incorrect code format!";
                case "_error_code_error":
                    return "Error.";
                case "_error_server_maintenance":
                    return "The Server is undergoing maintenance.";
                case "_error_code_used":
                    return "The code you entered has already been used.";
                case "_error_code_used_or_error":
                    return "The code you entered has already been used or Error.";
                case "_error_not_enough_bits":
                    return "Not enough Bits!";
                case "_error_bits_overflow":
                    return "Bits overflow!";
                case "_error_save_corrupted":
                    return "Save corrupted! Whether to re-establish a new save?";
                case "_mess_wait":
                    return "Please wait.";
                case "_mess_purchase_succeed":
                    return "Purchase success!";
                case "_mess_purchase_failed":
                    return "Purchase failed";
                case "_mess_purchase_confrim":
                    return "Purchase {0}?";
                case "_mess_rank_lock_FREE":
                    return "Reached top rank in free version. Please purchase Premium to support us!";
                case "_mess_need_to_unlock_mode":
                    // The text given for the mode lock differs in wording from the Chinese and
                    // Japanese entries for the same key.
                    return "Effectors are only available in Premium.";
                case "_mess_shareFB_succeed":
                    return "Post success!";
                case "_mess_shareFB_failed":
                    return "Post failure";
                case "_mess_lock_extra":
                    return "Open at Rank 20";
                case "_mess_lock_event":
                    return "Available on the future update.";
                case "_mess_owned":
                    return "Purchased";
                case "_mess_wait_purchase":
                    return "Please wait...";
                case "_mess_enter_intro":
                    return "Start Introduction?";
                case "_mess_apply_setting":
                    return "Apply Setting?";
                case "_mess_go_to_shop":
                    return "Go to store?";
                case "_mess_unlock_by_up_rank":
                    return "Unlock by Rank {0}";
                case "_mess_unlock_by_share":
                    return "Unlock it by share";
                case "_mess_exit_confrim":
                    return "Quit?";
                case "_mess_logout_confrim":
                    return "Are you sure you want to logout? Achievements, leaderboards and cloud services will be unavailable.";
                case "_mess_setSync_confrim":
                    return "After using synchronization, the archive will be binding account. Are you sure you want to open?";
                case "_mess_share_message":
                    return "Dynamix The Mobile Rhythm Game!";
                case "_mess_unsyn":
                    return "Calibrate in setting page if music and game go sync.";
                case "_mess_AutoSync_AutoLog":
                    return "You can’t turn off AutoLog while AutoSync is on.";
                case "_mess_save_recreate_confirm":
                    return "Are you sure you want to re-establish a new save? Data will erase.";
                case "_mess_sync_retry":
                    return "Save sync fail, retry?";
                case "_mess_open_cloud_sync_tip":
                    return "Do you want to use Cloud Sync to backup data?";
                case "_mess_code_added_bit":
                    return "{0}Bits have been increased.";
                case "_mess_code_added_package":
                    return "{0} have been added.";
                case "_mess_code_added_item":
                    return "{0} have been added.";
                case "_mess_code_added_premium":
                    return "Upgrade to Premium";
                case "_mess_code_added_rank":
                    return "Corrected Rank";
                // This "_message_" key exists only in the English table; the
                // "_mess_checking_server_version" key below is in all three, so looking up the
                // "_message_" spelling in zh_tw or jp returns String.Empty.
                case "_message_checking_server_version":
                    return "Checking system version...";
                case "_article_screenShot_share":
                    // {2} comes first here although arguments are passed in the same order for
                    // every language; composite formatting picks them by index, so the word order
                    // of each translation can differ freely.
                    return "{2} grade in {0}[{1}]. Score {3:0000000}\nhttp://dl.rhythm.example\n#Dynamix";
                case "_article_screenShot_share_pure":
                    return "{2} grade in {0}[{1}]. Score {3:0000000}";
                case "_setting_BGA_Enable":
                    return "Enable Background Animation";
                case "_setting_Effect_Enable":
                    return "Enable Hit Effect";
                case "_setting_calibration":
                    return "Calibration";
                case "_setting_GPG_Autologin":
                    return "Auto Login GooglePlay Service";
                case "_setting_GPG_AutoSync":
                    return "Cloud Sync";
                case "_setting_introduction":
                    return "Gameplay introduction";
                case "_setting_restore_purchase":
                    return "Restore purchase";
                case "_setting_download_all":
                    return "Download all data";
                case "_setting_clear_all":
                    return "Delete all downloaded data";
                case "_error_plz_upgrade_to_sync":
                    return "Please update the game before sync save.";
                case "_error_sync_fail":
                    return "save sync fail";
                case "_mess_plz_login_iCloud":
                    return "Please login iCloud to sync save";
                case "_mess_sync_fail_buy":
                    return "Save sync failed, Do you want to buy it without save sync?";
                case "_mess_checking_server_version":
                    return "Checking server version...";
                case "_mess_check_file":
                    return "Checking file completeness...";
                case "_mess_downloading":
                    return "Downloading...";
                case "_mess_downloading_tip":
                    return "You can download all game data in setting";
                case "_mess_download_alldata":
                    return "Confirm to download all data";
                case "_mess_clear_alldata":
                    return "Confirm to delete all downloaded data (Player data will not be deleted)";
                case "_mess_download_song":
                    return "Confirm to download music {0}";
                case "_error_download_fail":
                    return "Download fail! Please check your network connection and storage space. Retry?";
                case "_error_download_fail_essential":
                    return "Download fail! Please check your network connection and storage space. You can play offline after downloaing.";
                case "_error_plz_upgrade":
                    return "Please update the game before playing.";
                case "_mess_download_complete":
                    return "Download complete!";
                case "_mess_clear_complete":
                    return "Delete complete!";
                case "_mess_shop_avator_desc":
                    // Keeps the same color tag as the Chinese entry; the \n breaks the line before
                    // the note in brackets.
                    return "Equip a character to assist, see ability in <color=\"cyan\">Detail</color>.\n(Equip by the character in music-select page)";
            }
        }
        // Reached for any key the chosen table lacks, including empty or mistyped keys; no
        // exception is thrown, so a bad key shows up as blank text.
        return String.Empty;
    }
}
