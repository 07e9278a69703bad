/*
 * Shared static values. The hard-coded name lists are grouped by category (animal, food, letter,
 * life, other, travel). CountTarget and CountTime turn a level number into a target count and a
 * time. For every level except 1, CountTime builds on CountTarget, so changing the target formula
 * also changes the time.
 */
using UnityEngine;

namespace IXRALIX
{
    public static class CommonHandle
    {

        /// <summary>
        /// Single shared float read by other code through CommonHandle.
        /// </summary>
        public static float TerminusRange = 1.5f;

        public static string[] aa = { "1" };
        #region 每天任务，为了编辑器方便，写死的

        public static string[] animal = { "cat", "cow", "dog", "duck", "eagle", "elephant", "fish", "fox", "frog", "giraffe", "hen", "hippo", "horse", "leopard", "LesserPanda", "monkey", "mouse", "octopus", "owl", "panda", "pig", "quail", "rabbit", "shark", "sheep", "tiger", "whale", "wolf", "zebra" };

        public static string[] food = { "acorn", "apple", "banana", "cake", "can", "candy", "carrot", "cherry", "egg", "garlic", "Hambuger", "icecream", "ink", "jar", "juice", "kiwi", "lemon", "mushroom", "onion", "orange", "pea", "pizza", "pumpkin", "queen", "tomato", "top", "watermelon", "yam" };

        public static string[] letter = { "number_1", "number_2", "number_3", "number_4", "number_5", "number_6", "number_7", "number_8", "number_9", "Text_A", "Text_B", "Text_C", "Text_D", "Text_E", "Text_F", "Text_G", "Text_H", "Text_I", "Text_J", "Text_K", "Text_L", "Text_M", "Text_N", "Text_O", "Text_P", "Text_Q", "Text_R", "Text_S", "Text_T", "Text_U", "Text_V", "Text_W", "Text_X", "Text_Y", "Text_Z" };

        public static string[] life = { "ball", "basket", "book", "book2", "broom", "chair", "clock", "cup", "Cylinder", "Cylinder2", "desk", "driver", "drum", "football", "fork", "grape", "ham", "harp", "house", "kettle", "key", "kleenex", "lamp", "letter", "lipstick", "magnet", "mike", "note", "nut", "pen", "piano", "ring", "ring2", "scissors", "spoon", "tambourine", "trumpet", "umbrella", "violin", "volleyball" };

        public static string[] other = { "bone", "bow", "Capsule", "coin", "Cube", "dice", "exclamationmark", "fan", "ghost", "giftbox", "goldcoinbag1", "goldcoinbag2", "heart", "helmet", "ice", "igloo", "jewel", "leaf", "log", "megaphone", "newspaper", "pencil", "potion_Alpha2", "questionmark", "rainbow", "robot", "rose", "shield", "skull", "star", "table", "treasurechest", "tree", "trophy", "waffle", "window", "xylophone", "yarn", "yogurt" };

        public static string[] travel = { "airplane", "backpack", "bag", "balloon", "bicycle", "canon", "car", "earth", "hat", "monitor", "planet", "radio", "rocket", "scooter", "ship", "shoes", "smartphones", "tank", "train", "ufo", "wheel" };
        #endregion

        /// <summary>
        /// Level 1 gives 2. Above that the result grows by 4 per level from 10 and is capped at 50.
        /// For example, level 4 gives 18, and level 12 and beyond give 50.
        /// </summary>
        public static int CountTarget(int level)
        {
            if (level == 1)
            {
                return 2;
            }
            return Mathf.Min(10 + (level - 2) * 2 * 2, 50);
        }

        public static int CountTime(int level)
        {
            if (level == 1)
            {
                return 30;
            }
            // Half the target, so at most 25 given CountTarget's cap. Integer division rounds odd
            // targets down.
            int targetCount = Mathf.Min(CountTarget(level) / 2, 50);
            // Cast truncates the result. Level 4: target 18 gives 9, and 9 × 5.9 = 53.1 becomes
            // 53. At the cap, 25 × 7.5 = 187.5 becomes 187.
            return (int)(targetCount * (5 + targetCount * 0.1f));
        }

    }
}
