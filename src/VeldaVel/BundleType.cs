namespace VeldaVel
{
    /// <summary>
    /// Asset bundle names. Each value is the member name in lower case, for example
    /// PRE_SETUP_BUNDLE is "pre_setup_bundle"; a theme's bundle is "base_" + theme + "_bundle".
    /// </summary>
    public static class BundleType
    {
        public const string PRE_SETUP_BUNDLE = "pre_setup_bundle";
        public const string AUDIO_BGM_BUNDLE = "audio_bgm_bundle";
        public const string BASE_SCENE_BUNDLE = "base_scene_bundle";
        public const string BASE_DEFAULT_BUNDLE = "base_default_bundle";
        public const string BASE_FOREST_BUNDLE = "base_forest_bundle";
        public const string CHEF_ICONS_BUNDLE = "chef_icons_bundle";
        public const string CHEF_POSES_BUNDLE = "chef_poses_bundle";
        public const string CHEF_SPINE_BUNDLE = "chef_spine_bundle";
        public const string DISHES_BUNDLE = "dishes_bundle";
        public const string INGREDIENTS_BUNDLE = "ingredients_bundle";
        public const string POSTCARDS_BUNDLE = "postcards_bundle";
        public const string QUIZ_LIST_BUNDLE = "quiz_list_bundle";
        public const string QUIZ_SCENE_BUNDLE = "quiz_scene_bundle";
        public const string QUIZ_TRIVIA_BUNDLE = "quiz_trivia_bundle";
        public const string RECIPES_BUNDLE = "recipes_bundle";
        public const string STORE_SCENE_BUNDLE = "store_scene_bundle";
    }
}
