using UnityEngine;

namespace RC.SDK.AdNetwork
{
    /// <summary>
    /// Delegates below are public fields, not events. They start null until assigned, and any
    /// caller can replace all other handlers by assigning with '=' instead of '+='.
    /// </summary>
    public abstract class AdNetwork : BaseSDKManager
    {
        // Методы работы с полноэкранной рекламой
        public abstract bool IsInterstitialAvalible(MobMediationManager.ADZones adZone);
        public abstract void ShowInterstitial(MobMediationManager.ADZones adZone);

        // Методы работы с рекламой в обмен на награду
        public abstract bool IsRewardedVideoAvalible(MobMediationManager.ADZones adZone);
        public abstract void ShowRewardedVideo(MobMediationManager.ADZones adZone);

        // Проверка на активность рекламы
        public abstract bool IsInterstitialActive { get; }
        public abstract bool IsRewardedActive { get; }

        // Делегат активации рекламного контента
        public delegate void AdVideoStarted(MobMediationSDK.AdType type);
        public AdVideoStarted OnAdVideoStarted;

        // Делегат завершения прсмотра рекламы
        public delegate void AdVideoFinished(MobMediationSDK.AdType type);
        public AdVideoFinished OnAdVideoFinished;

        // Делегат подтверждения получения награды за просмотр рекламы
        public delegate void AdRewardedSuccess();
        public AdRewardedSuccess OnAdRewardedSuccess;
    }
}
