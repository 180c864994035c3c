/*
 * Serializable holder for tuning values, filled from parsed JSON by Game.LoadGlobalConfig; it has
 * no behaviour of its own.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace VeldaVel
{
    [Serializable]
    public class GlobalConfig
    {
        public int guessIncorrect;
        public int guessAlmost;
        public int triviaIncorrect;
        /// <summary>
        /// Score bounds, hint cost and invent fame are unsigned, so they cannot hold negative
        /// values, unlike the int fields.
        /// </summary>
        public uint scoreMin;
        public uint scoreMax;
        public uint gemCostHint;
        public uint inventFame;
        public int gone5;
        public int gone10;
        public int gone20;
        public int gone50;
        public int gone100;
        public int tutorialGems;
        public int adRewardGems;
        public int adGapMinutes;
    }
}
