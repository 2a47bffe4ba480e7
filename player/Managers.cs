// The persistent manager object that every scene holds (a prefab instance in Unity): DontDestroyObj renames the
// first one "TotalManager" and keeps it across scene loads; the later copies destroy themselves.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace LineArtPlayer
{
    public static class Managers
    {
        public static GameObject Build()
        {
            GameObject go = Kit.Obj("Managers");
            go.AddComponent<DontDestroyObj>();
            go.AddComponent<DataBase>();
            Kit.Add<SoundManager>(go, "bgm_Game", Kit.Clip("bgm_Game"), "bgm_List", Kit.Clip("bgm_List"), "eft_BtnClick", Kit.Clip("eft_BtnClick"),
                "eft_NextStage", Kit.Clip("eft_NextStage"), "eft_GetCoin", Kit.Clip("eft_GetCoin"), "eft_Game_Clear", Kit.Clip("eft_Game_Clear"));
            Kit.Add<GPGSMng>(go, "and_bannerAdCode", "ca-app-pub-0000000000000000/1000000001", "and_interstitialAdCode", "ca-app-pub-0000000000000000/1000000002",
                "and_rewardVideoAdCode", "ca-app-pub-0000000000000000/1000000003", "and_nativeAdCode", "ca-app-pub-0000000000000000/1000000004");
            Purchaser.ProductData noAds = new Purchaser.ProductData { productId = "no_ads", productType = ProductType.NonConsumable, PurchaseEvent = new UnityEvent() };
            Kit.Add<Purchaser>(go, "productSet", new[] { noAds });
            return go;
        }
    }
}
