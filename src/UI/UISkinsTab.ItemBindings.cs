/*
 * Holds the small per-item helper objects that the skins tab wires to each skin entry's button
 * streams. Every binding keeps the owning UISkinsTab and one UISkinItem, and some also keep a
 * starter-pack preview. A starter-pack click builds a new CurrencyItem, hooks a matching purchase
 * object to its success event and calls Purchase. When that event fires, the purchase object
 * selects the skin on the owner, hides the current menu, hands the starter to the reward view and
 * shows the GetReward menu. The filter classes pick out entries whose ItemId contains "starter",
 * and the WaitAndBindSkin enumerators poll the owner's _skinItems until it is filled, then bind
 * the view of the item with a given id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO.UI
{
public partial class UISkinsTab : MonoBehaviour
{
    [Serializable]
    private sealed partial class StarterFilter1
    {
        /// <summary>
        /// Substring test on the inventory item's ItemId. string.Contains is ordinal and
        /// case-sensitive, so "starter_pack" matches but "Starter" does not. ItemId must be
        /// non-null, or the call throws NullReferenceException.
        /// </summary>
        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        /// <summary>
        /// Applies the same "starter" substring rule to a catalogue preview, so owned instances and
        /// store previews are classified the same way.
        /// </summary>
        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Shares one skin entry's state among its three click handlers. owner, uiSkin and starterPack
    /// are filled in before the handlers are subscribed, and every handler reads them only at click
    /// time.
    /// </summary>
    private sealed class SkinItemBinding1
    {
        /// <summary>
        /// Preview of the starter pack that OnStarterPackClick feeds into the new CurrencyItem
        /// through Init.
        /// </summary>
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding1()
        {
        }

        /// <summary>
        /// Each click makes a fresh purchase holder and a fresh CurrencyItem. Two quick clicks
        /// therefore start two purchases, each with its own success handler. The Unit argument only
        /// fits the handler to a UniRx stream and is ignored.
        /// </summary>
        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase1();

            // The holder needs the binding so its success callback can reach the owner tab and the
            // skin view after this method has returned.
            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            // Init has to run before Purchase so the item is built from this binding's starter
            // preview.
            purchase.starter.Init(this.starterPack);
            // Subscribed before Purchase is called, so a success raised synchronously inside
            // Purchase still reaches the holder. The event's delegate also keeps the holder
            // reachable for as long as the CurrencyItem is.
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }
         /// <summary>
         /// Passes the buy request straight to the skin view; no state on the binding changes.
         /// </summary>
         internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        /// <summary>
        /// Selects this entry's skin on the owner, keyed by SkinItem.Id.
        /// </summary>
        internal void OnSelectClick(UniRx.Unit unit)
        {
            owner.SelectBurger(uiSkin.SkinItem.Id);
        }
    }

    /// <summary>
    /// Carries the data a starter purchase needs once it succeeds: the CurrencyItem that was bought
    /// and the binding it came from.
    /// </summary>
    private sealed class StarterPurchase1
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding1 binding;

        /// <summary>
        /// Runs only when the CurrencyItem raises OnItemPurchaseSuccess. It first selects the skin,
        /// then clears the current menu, binds the reward and shows the GetReward menu. The reward
        /// item is set before ShowMenu runs, so the menu opens with the starter already bound.
        /// </summary>
        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.Id);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            // The bought CurrencyItem itself, not the preview, is what the reward view receives.
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Same shape and behaviour as SkinItemBinding1, paired with StarterPurchase2.
    /// </summary>
    private sealed class SkinItemBinding2
    {
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding2()
        {
        }

        /// <summary>
        /// Same sequence as the first binding: new holder, new CurrencyItem, Init from starterPack,
        /// subscribe, then Purchase.
        /// </summary>
        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase2();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }
        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.Id);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding2, in the same four-step order as StarterPurchase1.
    /// </summary>
    private sealed class StarterPurchase2
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding2 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.Id);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Starter filter that also exposes a shared instance and a static predicate slot typed for
    /// ItemInstance lists.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter2
    {
        /// <summary>
        /// Created once when the type initialises; IsStarterInstance keeps no state, so one
        /// instance serves every caller.
        /// </summary>
        public static readonly UISkinsTab.StarterFilter2 Instance = new StarterFilter2();

        /// <summary>
        /// Static, so any value stored here is shared by all UISkinsTab instances.
        /// </summary>
        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding without a starterPack field. Its starter click goes from constructing the
    /// CurrencyItem straight to subscribing and Purchase.
    /// </summary>
    private sealed class SkinItemBinding3
    {
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding3()
        {
        }

        /// <summary>
        /// No Init call comes between construction and Purchase here, so nothing from a preview is
        /// applied to the item.
        /// </summary>
        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase3();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.Id);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding3; it selects by SkinItem.Id like the first two.
    /// </summary>
    private sealed class StarterPurchase3
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding3 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.Id);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Another copy of the single-predicate starter filter, with the same "starter" substring rule.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter3
    {
        public static readonly UISkinsTab.StarterFilter3 Instance = new StarterFilter3();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding that, like SkinItemBinding3, carries no starter preview.
    /// </summary>
    private sealed class SkinItemBinding4
    {
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding4()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase4();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        /// <summary>
        /// Selects by SkinItem.Id, while StarterPurchase4 selects by skinDataElement.skindId. Both
        /// values go to SelectBurger.
        /// </summary>
        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.Id);
        }
    }

    /// <summary>
    /// Success handler paired with SkinItemBinding4.
    /// </summary>
    private sealed class StarterPurchase4
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding4 binding;

        internal void OnPurchaseSuccess()
        {
            // Keys the selection by skinDataElement.skindId rather than SkinItem.Id.
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Single-predicate starter filter, identical in rule to StarterFilter2.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter4
    {
        public static readonly UISkinsTab.StarterFilter4 Instance = new StarterFilter4();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding without a starter preview whose select and purchase paths both use
    /// skinDataElement.skindId.
    /// </summary>
    private sealed class SkinItemBinding5
    {
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding5()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase5();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            // Same id source as StarterPurchase5, so a click and a successful purchase select the
            // same value.
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding5, in the usual select, hide, bind reward, show order.
    /// </summary>
    private sealed class StarterPurchase5
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding5 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Holds the id that List.Find needs, because Find takes a one-argument predicate.
    /// </summary>
    private sealed class SkinIdMatch1
    {
        public string id;

        /// <summary>
        /// Uses string ==, which compares values ordinally. For example, id "burger_02" matches
        /// only an item whose SkinItem.Id is exactly "burger_02". A null id matches only items
        /// whose Id is also null.
        /// </summary>
        internal bool Matches(UISkinItem item)
        {
            return item.SkinItem.Id == id;
        }
    }

    /// <summary>
    /// Hand-written coroutine enumerator. It waits while the owner is enabled and has no skin
    /// items, then finds the item with id and binds its view with white. Callers must set owner and
    /// id before the first MoveNext.
    /// </summary>
    private sealed class WaitAndBindSkin1 : IEnumerator<object>, IDisposable, IEnumerator
    {
        /// <summary>
        /// 0 means not started and 1 means resuming after a wait. -1 means running or finished, so
        /// extra MoveNext calls return false.
        /// </summary>
        private int _state;
        /// <summary>
        /// Set only to null before yielding, so each wait step yields null.
        /// </summary>
        private object _current;
        public string id;
        public UISkinsTab owner;
        /// <summary>
        /// Created on the first step and reused on every later step, so id is read once into it.
        /// </summary>
        private UISkinsTab.SkinIdMatch1 _match;

        /// <summary>
        /// The state passed in selects the entry point; 0 starts from the beginning.
        /// </summary>
        public WaitAndBindSkin1(int state)
        {
            _state = state;
        }

        public object Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Example: with _skinItems empty on the first two calls and filled on the third, the calls
        /// return true, true, then bind the item and return false. A disabled owner skips the wait
        /// on the first call.
        /// </summary>
        public bool MoveNext()
        {
            UISkinsTab tab = owner;
            switch (_state)
            {
                case 0:
                    // Marking the state as running before the work means that, once this method
                    // returns false, later calls land in the default branch.
                    _state = -1;
                    _match = new UISkinsTab.SkinIdMatch1();
                    _match.id = id;
                    break;
                case 1:
                    _state = -1;
                    break;
                default:
                    return false;
            }

            // Waits only while the tab is enabled and the list is null or empty. If the tab is
            // disabled, control falls through to the lookup at once.
            if (tab.enabled && (tab._skinItems == null || tab._skinItems.Count == 0))
            {
                // Under a Unity coroutine, yielding null resumes on the next frame, so this polls
                // once per frame.
                _current = null;
                _state = 1;
                return true;
            }

            // Find returns the first item whose SkinItem.Id equals id, or null when none does, and
            // that result is passed on as is.
            UISkinItem item = tab._skinItems.Find(_match.Matches);
            // Binds with Color.white through BindSkinItemView2; the second enumerator calls
            // BindSkinItemView instead.
            tab.BindSkinItemView2(item, Color.white);
            return false;
        }

        /// <summary>
        /// This enumerator cannot be restarted; a fresh instance is needed to run again.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds no resources, so disposing early only drops the reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Single-predicate starter filter with the same ordinal "starter" rule.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter5
    {
        public static readonly UISkinsTab.StarterFilter5 Instance = new UISkinsTab.StarterFilter5();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding without a preview; selection uses skinDataElement.skindId.
    /// </summary>
    private sealed class SkinItemBinding6
    {
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding6()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase6();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler paired with SkinItemBinding6.
    /// </summary>
    private sealed class StarterPurchase6
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding6 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Id holder for WaitAndBindSkin2, with the same ordinal equality as SkinIdMatch1.
    /// </summary>
    private sealed class SkinIdMatch2
    {
        public string id;

        internal bool Matches(UISkinItem item)
        {
            return item.SkinItem.Id == id;
        }
    }

    /// <summary>
    /// Same wait-then-find loop as WaitAndBindSkin1, but it finishes through BindSkinItemView.
    /// </summary>
    private sealed class WaitAndBindSkin2 : IEnumerator<object>, IDisposable, IEnumerator
    {
        private int _state;
        private object _current;
        public string id;
        public UISkinsTab owner;
        private UISkinsTab.SkinIdMatch2 _match;

        public WaitAndBindSkin2(int state)
        {
            _state = state;
        }

        public object Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return _current; }
        }

        public bool MoveNext()
        {
            UISkinsTab tab = owner;
            switch (_state)
            {
                case 0:
                    _state = -1;
                    _match = new UISkinsTab.SkinIdMatch2();
                    _match.id = id;
                    break;
                case 1:
                    _state = -1;
                    break;
                default:
                    return false;
            }

            // Keeps polling each frame while the enabled tab has no items yet.
            if (tab.enabled && (tab._skinItems == null || tab._skinItems.Count == 0))
            {
                _current = null;
                _state = 1;
                return true;
            }

            UISkinItem item = tab._skinItems.Find(_match.Matches);
            // Uses BindSkinItemView with white; the item may be null when no id matched.
            tab.BindSkinItemView(item, Color.white);
            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Filter with two static predicate slots, one for inventory instances and one for catalogue
    /// previews.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter6
    {
        public static readonly UISkinsTab.StarterFilter6 Instance = new StarterFilter6();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;
        /// <summary>
        /// Typed for ItemPreview lists, matching IsStarterPreview's signature.
        /// </summary>
        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding with a starter preview that selects by skinDataElement.skindId.
    /// </summary>
    private sealed class SkinItemBinding7
    {
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding7()
        {
        }
        /// <summary>
        /// New holder and CurrencyItem per click, initialised from starterPack before Purchase.
        /// </summary>
        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase7();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding7.
    /// </summary>
    private sealed class StarterPurchase7
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding7 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }


    /// <summary>
    /// Id holder for WaitAndBindSkin3.
    /// </summary>
    private sealed class SkinIdMatch3
    {
        public string id;

        internal bool Matches(UISkinItem item)
        {
            return item.SkinItem.Id == id;
        }
    }

    /// <summary>
    /// Same loop as WaitAndBindSkin1, ending in BindSkinItemView2 with white.
    /// </summary>
    private sealed class WaitAndBindSkin3 : IEnumerator<object>, IDisposable, IEnumerator
    {
        private int _state;
        private object _current;
        public string id;
        public UISkinsTab owner;
        private UISkinsTab.SkinIdMatch3 _match;

        public WaitAndBindSkin3(int state)
        {
            _state = state;
        }

        public object Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return _current; }
        }

        public bool MoveNext()
        {
            UISkinsTab tab = owner;
            switch (_state)
            {
                case 0:
                    _state = -1;
                    _match = new UISkinsTab.SkinIdMatch3();
                    _match.id = id;
                    break;
                case 1:
                    _state = -1;
                    break;
                default:
                    return false;
            }

            // The wait condition is checked again after each resume, so items filled in later
            // frames are picked up.
            if (tab.enabled && (tab._skinItems == null || tab._skinItems.Count == 0))
            {
                _current = null;
                _state = 1;
                return true;
            }

            UISkinItem item = tab._skinItems.Find(_match.Matches);
            // May pass null when no item's Id equals id.
            tab.BindSkinItemView2(item, Color.white);
            return false;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Two-predicate starter filter, the same in rule to StarterFilter6.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter7
    {
        public static readonly UISkinsTab.StarterFilter7 Instance = new StarterFilter7();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;
        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding with a preview; field order differs from the others but the behaviour is the same.
    /// </summary>
    private sealed class SkinItemBinding8
    {
        public UISkinsTab owner;
        public UISkinItem uiSkin;
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;

        public SkinItemBinding8()
        {
        }

        /// <summary>
        /// Init runs before the subscription and Purchase, so the item is built before any success
        /// can fire.
        /// </summary>
        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase8();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding8.
    /// </summary>
    private sealed class StarterPurchase8
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding8 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Two-predicate starter filter with the ordinal "starter" test.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter8
    {
        public static readonly UISkinsTab.StarterFilter8 Instance = new StarterFilter8();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;
        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding with a preview that selects by skinDataElement.skindId.
    /// </summary>
    private sealed class SkinItemBinding9
    {
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding9()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase9();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding9, in the usual four-step order.
    /// </summary>
    private sealed class StarterPurchase9
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding9 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Two-predicate starter filter.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter9
    {
        public static readonly UISkinsTab.StarterFilter9 Instance = new StarterFilter9();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;
        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding with a preview; the click, buy and select paths match SkinItemBinding9.
    /// </summary>
    private sealed class SkinItemBinding10
    {
        public UISkinItem uiSkin;
        public UISkinsTab owner;
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;

        public SkinItemBinding10()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase10();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding10.
    /// </summary>
    private sealed class StarterPurchase10
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding10 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Two-predicate starter filter.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter10
    {
        public static readonly UISkinsTab.StarterFilter10 Instance = new StarterFilter10();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;
        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding with a preview that selects by skinDataElement.skindId.
    /// </summary>
    private sealed class SkinItemBinding11
    {
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;
        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding11()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase11();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        internal void OnBuyClick(UniRx.Unit unit)
        {
            this.uiSkin.Buy();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding11.
    /// </summary>
    private sealed class StarterPurchase11
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding11 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Two-predicate starter filter, declared without the outer-class qualifier on its Instance
    /// type.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter11
    {
        public static readonly StarterFilter11 Instance = new StarterFilter11();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding whose buy click goes through Buy2 instead of Buy.
    /// </summary>
    private sealed class SkinItemBinding12
    {
        public UISkinsTab owner;

        public UISkinItem uiSkin;
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;

        public SkinItemBinding12()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            var purchase = new SyvaNix.SomethingIO.UI.UISkinsTab.StarterPurchase12();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        /// <summary>
        /// Reaches Buy2 through UIStoreBaseItem; the select and starter paths are the same as the
        /// other bindings.
        /// </summary>
        internal void OnBuyClick(UniRx.Unit unit)
        {
            ((UIStoreBaseItem)this.uiSkin).Buy2();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    /// <summary>
    /// Success handler for SkinItemBinding12.
    /// </summary>
    private sealed class StarterPurchase12
    {
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding12 binding;

        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }

    /// <summary>
    /// Two-predicate starter filter.
    /// </summary>
    [Serializable]
    private sealed class StarterFilter12
    {
        public static readonly UISkinsTab.StarterFilter12 Instance = new StarterFilter12();

        public static Predicate<PlayFab.ClientModels.ItemInstance> InstancePredicate;

        public static Predicate<SyvaNix.SomethingIO.Cloud.ItemPreview> PreviewPredicate;

        internal bool IsStarterInstance(PlayFab.ClientModels.ItemInstance i)
        {
            return i.ItemId.Contains("starter");
        }

        internal bool IsStarterPreview(SyvaNix.SomethingIO.Cloud.ItemPreview i)
        {
            return i.ItemId.Contains("starter");
        }
    }

    /// <summary>
    /// Binding whose buy click logs a message, then calls Buy2.
    /// </summary>
    private sealed class SkinItemBinding13
    {
        public SyvaNix.SomethingIO.Cloud.ItemPreview starterPack;

        public UISkinsTab owner;

        public UISkinItem uiSkin;

        public SkinItemBinding13()
        {
        }

        internal void OnStarterPackClick(UniRx.Unit unit)
        {
            UISkinsTab.StarterPurchase13 purchase = new UISkinsTab.StarterPurchase13();

            purchase.binding = this;
            purchase.starter = new SyvaNix.SomethingIO.Items.CurrencyItem();
            purchase.starter.Init(this.starterPack);
            purchase.starter.OnItemPurchaseSuccess += new System.Action(purchase.OnPurchaseSuccess);
            purchase.starter.Purchase();
        }

        /// <summary>
        /// The log runs on every buy click, before Buy2.
        /// </summary>
        internal void OnBuyClick(UniRx.Unit unit)
        {
            Debug.Log("zys19------------------00000004");
            uiSkin.Buy2();
        }

        internal void OnSelectClick(UniRx.Unit unit)
        {
            this.owner.SelectBurger(this.uiSkin.SkinItem.skinDataElement.skindId);
        }
    }

    private sealed partial class StarterPurchase13
    {
        /// <summary>
        /// Filled in by SkinItemBinding13.OnStarterPackClick before the success handler is
        /// subscribed.
        /// </summary>
        public SyvaNix.SomethingIO.Items.CurrencyItem starter;
        public UISkinsTab.SkinItemBinding13 binding;

        /// <summary>
        /// Selects by skinDataElement.skindId, hides the current menu, binds the starter as the
        /// reward and shows GetReward, in that order.
        /// </summary>
        internal void OnPurchaseSuccess()
        {
            binding.owner.SelectBurger(binding.uiSkin.SkinItem.skinDataElement.skindId);
            binding.owner._uiManager.HideCurrentMenu.Execute();
            binding.owner._uiManager.GetReward.BindingItemReward.Execute(this.starter);
            binding.owner._uiManager.ShowMenu.Execute(Menus.GetReward);
        }
    }
}
}
