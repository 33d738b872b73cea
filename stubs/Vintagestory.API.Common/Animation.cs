// Stand-in of the game's API (Vintagestory.API.Common), written from this project's calls:
// animations only record which ones run (the stand-in draws no shapes).
using System.Collections.Generic;

namespace Vintagestory.API.Common
{
    public enum EnumAnimationBlendMode { Add, Average, AddAverage }

    public class AnimationMetaData
    {
        public string Code;
        public string Animation;
        public float AnimationSpeed = 1;
        public float Weight = 1;
        public float EaseInSpeed = 10;
        public float EaseOutSpeed = 10;
        public EnumAnimationBlendMode BlendMode = EnumAnimationBlendMode.Add;

        public AnimationMetaData Init() => this;
        public AnimationMetaData Clone() => (AnimationMetaData)MemberwiseClone();

        public override string ToString() => $"{Code} (speed {AnimationSpeed:0.##})";
    }

    public interface IAnimationManager
    {
        /// <summary>The running animations by code.</summary>
        Dictionary<string, AnimationMetaData> ActiveAnimationsByAnimCode { get; }
        bool StartAnimation(AnimationMetaData animdata);
        void StopAnimation(string code);
    }

    /// <summary>Keeps the running animations; nothing is played.</summary>
    public class AnimationManager : IAnimationManager
    {
        public Dictionary<string, AnimationMetaData> ActiveAnimationsByAnimCode { get; } = new Dictionary<string, AnimationMetaData>();

        public bool StartAnimation(AnimationMetaData animdata)
        {
            ActiveAnimationsByAnimCode[animdata.Code ?? animdata.Animation] = animdata;
            return true;
        }

        public void StopAnimation(string code) => ActiveAnimationsByAnimCode.Remove(code);
    }

    /// <summary>Plays a shape's animations.</summary>
    public interface IAnimator
    {
        int ActiveAnimationCount { get; }
    }

    /// <summary>A loaded shape; the stand-in keeps none of its elements.</summary>
    public class Shape
    {
    }
}
