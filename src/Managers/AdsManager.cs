/*
 * Bridges game code to an Android ad layer: each play or close request checks a per-slot switch
 * array (and, for interstitial, native and video ads, the cpSwitchValue gate), stores the caller's
 * GameObject and method name, and passes an ADS_TYPE number and slot index to the activity's
 * showAds. Results come back as a '#'-separated string in doAdsCallback, which broadcasts a
 * SendInfo to the stored method. With no Java object, sendAds instead answers at once with a
 * success. Update shows an interstitial once 120 seconds pass with no ad request. Awake also wires
 * the CAdsManager contract so its rewarded requests use video slot 0 and get their result in
 * adsFunc_ts.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using Common;
using UniRx;
namespace SyvaNix.SomethingIO.Managers
{
    public class AdsManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the last instance that woke; nothing else assigns it.
        /// </summary>
        public static AdsManager Instance;
        /// <summary>
        /// The current Unity activity, the target of every showAds and showAdsHint call; sendAds
        /// treats null as having no native ad layer.
        /// </summary>
        protected AndroidJavaObject androidJavaObject;
        /// <summary>
        /// Receiver of the next result broadcast; each play call overwrites it, so only the latest
        /// request gets a callback.
        /// </summary>
        public GameObject gameObj;
        /// <summary>
        /// Method broadcast on gameObj with the result; an empty string suppresses the fallback
        /// broadcast in sendAds.
        /// </summary>
        protected string objMethName = "";
        private readonly BoolReactiveProperty _rewardedVideoFinished = new BoolReactiveProperty();

        /// <summary>
        /// One switch per slot; array lengths match the COUNT members of the enums below (1, 3, 5
        /// and 3), which setAdsSwitch uses as its bounds.
        /// </summary>
        protected bool[] banner_switchs = { true, };
        protected bool[] plaque_switchs = { true, true, true };
        protected bool[] video_switchs = { true, true, true, true, true };
        protected bool[] native_switchs = { true, true, true };
        public float plaque_2mtime = 0f;//两分钟弹出插屏

        public enum BANNER_TYPE_INDEX
        {
            BANNER_INDEX0=0,
            BANNER_COUNT
        }
        public enum PLAQUE_TYPE_INDEX
        {
            PLAQUE_INDEX0 = 0,
            PLAQUE_INDEX1,
            PLAQUE_INDEX2,
            PLAQUE_COUNT
        }
        public enum VIDEO_TYPE_INDEX
        {
            VIDEO_INDEX0 = 0,
            VIDEO_INDEX1,
            VIDEO_INDEX2,
            VIDEO_INDEX3,
            VIDEO_INDEX4,
            VIDEO_COUNT
        }
        public enum NATIVE_TYPE_INDEX
        {
            NATIVE_INDEX0 = 0,
            NATIVE_INDEX1,
            NATIVE_INDEX2,
            NATIVE_COUNT
        }

        /// <summary>
        /// Sent to Java and read back from callbacks as plain ints, so the order fixes the wire
        /// values: banner open 0 and close 1, up to native close 6.
        /// </summary>
        public enum ADS_TYPE
        {
            ADS_OPEN_BANNER = 0,
            ADS_CLOSE_BANNER,
            ADS_PLAQUE,
            ADS_VIDEO,
            ADS_FIVESTAR,
            ADS_OPEN_NATIVE,
            ADS_CLOSE_NATIVE
        }

        private void OnDisable()
        {
        }

        void Awake()
        {
            Instance = this;
            // Looks up the running activity through UnityPlayer's static currentActivity field.
            androidJavaObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            plaque_2mtime = 0f;
            // Starts with the gate at 0, so interstitials, native ads and non-contract videos stay
            // off until setCPSwitchValue is called.
            cpSwitchValue = 0;
            // Makes the first setCPSwitchValue call only set the gate, without closing a banner or
            // native ad.
            isFirstCpSwitch = true;
            Debug.Log("zys99--------------------:" + gameObject.name);

            // The contract's rewarded video goes through the same path as the coin packs' one, so
            // its result comes back to adsFunc_ts below.
            var contract = this.Get<CAdsManager>();
            contract.RewardedVideoFinished = _rewardedVideoFinished.ToReadOnlyReactiveProperty();
            // Mirrors the slot-0 video switch; setAdsSwitch refreshes this whenever a video switch
            // changes.
            contract.IsRewardedAvailable.Value = getIsVideoOpen(VIDEO_TYPE_INDEX.VIDEO_INDEX0);
            // Passing this GameObject with "adsFunc_ts" makes the result broadcast land on this
            // component, and that name also lets the request through playVideoAds when the gate is
            // 0.
            contract.TryShowRewarded.Subscribe(_ => playVideoAds(gameObject, "adsFunc_ts", VIDEO_TYPE_INDEX.VIDEO_INDEX0));
            App.Common.Register(contract);
        }

        private async void adsFunc_ts(SendInfo info)
        {
            // The ad closes on a later frame, after the request's other handlers ran, as a real one
            // does.
            await Observable.Timer(TimeSpan.Zero);
            var contract = this.Get<CAdsManager>();
            // Set before the commands execute, so handlers of those commands already see the new
            // value.
            _rewardedVideoFinished.Value = info.isScucc;
            if (info.isScucc)
                contract.OnRewardedVideoFinished.Execute();
            contract.OnRewardedVideoClosed.Execute();
        }
        void Start()
        {

        }

        protected void Update()
        {
            // Only counts while below 120; sendAds and showAdsHint reset it to 0, so the
            // interstitial fires only after 120 seconds with no ad request.
            if (plaque_2mtime < 120)
            {
                plaque_2mtime += Time.deltaTime;
                if (plaque_2mtime >= 120)
                {
                    plaque_2mtime = 0;
                    // A null target and empty method name mean no result is broadcast for this
                    // automatic interstitial; doAdsCallback also ignores results while gameObj is
                    // null.
                    playPlaqueAds(null, "",PLAQUE_TYPE_INDEX.PLAQUE_INDEX0);
                }
            }
        }

        public bool getIsBannerOpen(BANNER_TYPE_INDEX index)
        {
            return banner_switchs[(int)index];
        }
        public void playBannerAds(BANNER_TYPE_INDEX index)
        {
            if (banner_switchs[(int)index])
            {
                objMethName = "";
                sendAds((int)ADS_TYPE.ADS_OPEN_BANNER, (int)index);
            }
            else
            {
                Debug.Log("aw==========:this banner closed");
            }
        }
        public void shutDownBannerAds(BANNER_TYPE_INDEX index)
        {
            // Closing is also gated by the slot switch, so a banner whose switch was turned off is
            // never told to close.
            if (banner_switchs[(int)index])
            {
                objMethName = "";
                sendAds((int)ADS_TYPE.ADS_CLOSE_BANNER, (int)index);
            }
            else
            {
                Debug.Log("aw==========:this banner closed");
            }
        }
        public bool getIsPlaqueOpen(PLAQUE_TYPE_INDEX index)
        {
            return plaque_switchs[(int)index];
        }
        public void playPlaqueAds(GameObject gameObj, string methName, PLAQUE_TYPE_INDEX index)
        {
            bool isopen = false;
            // Gate 0 drops the request without logging.
            if (cpSwitchValue == 0)
            {
                return;
            }
            else if (cpSwitchValue == 1)
            {
                // Next(0, 99) yields 0 to 98, so 50 of the 99 values (0 to 49) open the ad; gate 2
                // opens on 80 of them. Any gate outside 0 to 3 leaves isopen false.
                isopen = (new System.Random(DateTime.Now.Millisecond).Next(0, 99) < 50) ? true : false;
            }
            else if (cpSwitchValue == 2)
            {
                isopen = (new System.Random(DateTime.Now.Millisecond).Next(0, 99) < 80) ? true : false;
            }
            else if (cpSwitchValue == 3)
            {
                isopen = true;
            }
            if (isopen && plaque_switchs[(int)index])
            {
                this.gameObj = gameObj;
                objMethName = methName;
                sendAds((int)ADS_TYPE.ADS_PLAQUE, (int)index);
            }
            else
            {
                Debug.Log("aw==========:this Plaque closed,Should put the entrance is closed");
            }
        }
        public bool getIsVideoOpen(VIDEO_TYPE_INDEX index)
        {
            return video_switchs[(int)index];
        }
        public void playVideoAds(GameObject gameObj, string methName, VIDEO_TYPE_INDEX index)
        {
            // Unlike interstitials, every gate other than 0 lets videos through, with no random
            // chance.
            bool isopen = true;
            if (cpSwitchValue == 0)
            {
                // At gate 0 only the contract's rewarded video, identified by this method name,
                // still plays.
                if (methName == "adsFunc_ts")
                {
                    isopen = true;
                }
                else
                {
                    return;
                }
            }
            if (isopen && video_switchs[(int)index])
            {
                this.gameObj = gameObj;
                objMethName = methName;
                sendAds((int)ADS_TYPE.ADS_VIDEO, (int)index);
            }
            else
            {
                Debug.Log("aw==========:this Video closed,Should put the entrance is closed");
            }
        }
        public bool getIsNativeOpen(NATIVE_TYPE_INDEX index)
        {
            return native_switchs[(int)index];
        }
        public GameObject nativecloseBtn;
        public void playNativeAds(GameObject gameObj, string methName, NATIVE_TYPE_INDEX index)
        {
            // Same gate rules as playPlaqueAds, except that gate 0 still lets the "adsFunc_ts"
            // caller through.
            bool isopen = false;
            if (cpSwitchValue == 0)
            {
                if (methName == "adsFunc_ts")
                {
                    isopen = true;
                }
                else
                {
                    return;
                }
            }
            else if (cpSwitchValue == 1)
            {
                isopen = (new System.Random(DateTime.Now.Millisecond).Next(0, 99) < 50) ? true : false;
            }
            else if (cpSwitchValue == 2)
            {
                isopen = (new System.Random(DateTime.Now.Millisecond).Next(0, 99) < 80) ? true : false;
            }
            else if (cpSwitchValue == 3)
            {
                isopen = true;
            }
            if (isopen && native_switchs[(int)index])
            {
                // The optional close button is shown only when the native ad is actually
                // requested, and hidden again in closeNative.
                if (nativecloseBtn)
                {
                    nativecloseBtn.SetActive(true);
                }
                this.gameObj = gameObj;
                objMethName = methName;
                sendAds((int)ADS_TYPE.ADS_OPEN_NATIVE, (int)index);
            }
            else
            {
                Debug.Log("aw==========:this NativeAds closed,Should put the entrance is closed");
            }
        }
        public void closeNative()
        {
            if (nativecloseBtn)
            {
                nativecloseBtn.SetActive(false);
            }
            // Clears the callback so the no-Java fallback does not broadcast for a close.
            objMethName = "";
            // Always closes native slot 0 and ignores native_switchs, unlike the banner close.
            sendAds((int)ADS_TYPE.ADS_CLOSE_NATIVE, 0);
        }

        public void sendAds(int adstype, int asdid)
        {
            // Every request, including closes, restarts the 120-second interstitial timer.
            plaque_2mtime = 0;//2分钟弹出插屏
            if (androidJavaObject != null)
            {
                androidJavaObject.Call<int>("showAds", adstype, asdid);
            }
            else
            {
                Debug.Log("adstype:" + adstype + ";asdid:" + asdid);
                if (objMethName != "")
                {
                    // The fallback always reports success, so callers see a finished ad
                    // immediately.
                    SendInfo info = new SendInfo(adstype, asdid, true);
                    gameObj.BroadcastMessage(objMethName, info);
                }
            }
        }

        /// <summary>
        /// 即使播放完广告时
        /// </summary>
        public void doAdsCallback(string str)
        {
            if (gameObj)
            {
                int adsType = 0;
                int asdid = 0;
                bool isfinish = false;
                // Expects "type#slot#finished"; for example "3#0#true" yields ADS_VIDEO, slot 0,
                // finished. Missing parts keep 0, 0 and false, and a part that is not a number or
                // boolean makes Convert throw.
                string[] strarr = Regex.Split(str, "#", RegexOptions.IgnoreCase);
                if (strarr.Length > 0)
                {
                    adsType = Convert.ToInt32(strarr[0]);
                }
                if (strarr.Length > 1)
                {
                    asdid = Convert.ToInt32(strarr[1]);
                }
                if (strarr.Length > 2)
                {
                    isfinish = Convert.ToBoolean(strarr[2]);
                }
                SendInfo info = new SendInfo(adsType, asdid, isfinish);
                // Uses whatever target and method the most recent play call stored, whatever type
                // the string names.
                gameObj.BroadcastMessage(objMethName, info);
            }
        }

        public void setAdsSwitch(int adstype, int index, bool isopen)
        {
            // Open and close types share one switch array per ad kind, so either value sets the
            // same slot.
            switch (adstype)
            {
                case (int)ADS_TYPE.ADS_OPEN_BANNER:
                case (int)ADS_TYPE.ADS_CLOSE_BANNER:
                    if (index < (int)BANNER_TYPE_INDEX.BANNER_COUNT)
                    {
                        banner_switchs[index] = isopen;
                    }
                    else
                    {
                        Debug.Log("aw=================:banner_switchs Crossing the line");
                    }
                    break;
                case (int)ADS_TYPE.ADS_PLAQUE:
                    if (index < (int)PLAQUE_TYPE_INDEX.PLAQUE_COUNT)
                    {
                        plaque_switchs[index] = isopen;
                    }
                    else
                    {
                        Debug.Log("aw=================:plaque_switchs Crossing the line");
                    }
                    break;
                case (int)ADS_TYPE.ADS_VIDEO:
                    if (index < (int)VIDEO_TYPE_INDEX.VIDEO_COUNT)
                    {
                        video_switchs[index] = isopen;
                        // Keeps the contract's availability flag in step with video slot 0 after
                        // any video switch change.
                        this.Get<CAdsManager>().IsRewardedAvailable.Value = getIsVideoOpen(VIDEO_TYPE_INDEX.VIDEO_INDEX0);
                    }
                    else
                    {
                        Debug.Log("aw=================:video_switchs Crossing the line");
                    }
                    break;
                // Five-star has no switch array, so this type is accepted and ignored.
                case (int)ADS_TYPE.ADS_FIVESTAR:
                    break;
                case (int)ADS_TYPE.ADS_OPEN_NATIVE:
                case (int)ADS_TYPE.ADS_CLOSE_NATIVE:
                    if (index < (int)NATIVE_TYPE_INDEX.NATIVE_COUNT)
                    {
                        native_switchs[index] = isopen;
                    }
                    else
                    {
                        Debug.Log("aw=================:native_switchs Crossing the line");
                    }
                    break;
            }
        }
        /// <summary>
        /// Gate values: 0 off, 1 about 50 percent, 2 about 80 percent, 3 always on.
        /// </summary>
        public int cpSwitchValue;//0::关闭；1：50；2：80；3：开
        public void setCPSwitchValue(string str)
        {
            // Throws on text that is not an integer, leaving the gate unchanged.
            cpSwitchValue = Convert.ToInt32(str);
            // Turning the gate off after the first call closes banner slot 0 and the native ad
            // that may already be showing.
            if (cpSwitchValue == 0 && !isFirstCpSwitch)
            {
                shutDownBannerAds(BANNER_TYPE_INDEX.BANNER_INDEX0);
                closeNative();
            }
            isFirstCpSwitch = false;
        }

        public void showAdsHint(int index)
        {
            // A hint counts as ad activity for the 120-second timer even when no Java object is
            // present.
            plaque_2mtime = 0;//2分钟弹出插屏

            if (androidJavaObject != null)
            {
                androidJavaObject.Call("showAdsHint", index);
            }
        }

        /// <summary>
        /// Cleared by the first setCPSwitchValue call and set again only by Awake.
        /// </summary>
        public bool isFirstCpSwitch;
    }
}
