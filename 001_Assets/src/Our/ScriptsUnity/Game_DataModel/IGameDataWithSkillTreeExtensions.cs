/*
 * Adds an extension that passes an object to its own SkillTree's RebuildSkillTree, so callers need
 * not name the object twice.
 */
namespace Our {

	using SimpleJSON;

	public static class IGameDataWithSkillTreeExtensions {

		private const string TAG = "IGameDataWithSkillTreeExtensions";

        public static void RebuildSkillTree(this IGameDataWithSkillTree gameDataWithSkillTree) {
        	gameDataWithSkillTree.SkillTree.RebuildSkillTree(gameDataWithSkillTree);
		}
	};
}
