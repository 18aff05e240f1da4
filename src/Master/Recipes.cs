/*
 * A saveable singleton of recipe rows, where each row combines two material ids into a resulting
 * enemy. Lookups by material pair ignore the order of the two materials and report a miss as null
 * or -1. A recipe id can also be turned back into its two materials, and Recipe.GetMaterialId
 * returns the partner of one material within a row.
 */
using Master;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    [System.Serializable]
    public class Recipes : SavableSingletonBase<Recipes>
    {
        /// <summary>
        /// A plain pair of material ids, as returned by GetRecipeMaterialsFromRecipeId.
        /// </summary>
        public class RecipeMaterials
        {
            public int material_id1;
            public int material_id2;

            public RecipeMaterials(int materialId1, int materialId2)
            {
                material_id1 = materialId1;
                material_id2 = materialId2;
            }
        }

        [UnityEngine.SerializeField] private List<Recipe> m_recipeList;
        
        public List<Recipe> recipeList => m_recipeList;

        public int GetRecipeId(int material_id1, int material_id2)
        {
            var recipe = GetRecipe(material_id1, material_id2);
            return recipe != null ? recipe.recipe_id : -1;
        }

        /// <summary>
        /// A linear scan that tests each row in both orders, so (3,7) and (7,3) find the same
        /// recipe; the first matching row in list order is returned.
        /// </summary>
        public Recipe GetRecipe(int material_id1, int material_id2)
        {
            foreach (Recipe recipe in recipeList)
            {
                if (recipe.material_id1 == material_id1 && recipe.material_id2 == material_id2)
                {
                    return recipe;
                }

                if (recipe.material_id1 == material_id2 && recipe.material_id2 == material_id1)
                {
                    return recipe;
                }
            }

            return null;
        }

        public RecipeMaterials GetRecipeMaterialsFromRecipeId(int recipe_id)
        {
            // The recipe id is used as a list position and is not matched against the recipe_id
            // field. An id outside 0 to Count-1 throws ArgumentOutOfRangeException.
            Recipe recipe = recipeList[recipe_id];
            return new RecipeMaterials(recipe.material_id1, recipe.material_id2);

        }
    }
}


[System.Serializable]
public class Recipe
{
    public int recipe_id;
    public int after_enemy_id;
    public int material_id1;
    public int material_id2;
    
    /// <summary>
    /// レシピ要素のIDから、もうひとつのIDを取得する
    /// </summary>
    /// <param name="id">レシピ要素のID</param>
    /// <returns>もうひとつのレシピ要素のID</returns>
    public int GetMaterialId(int id)
    {
        // For example, a recipe (4,9) given id 9 returns 4, and given id 5 returns -1. When both
        // materials equal the id, the first branch returns that same id.
        if (material_id1 == id)
        {
            return material_id2;
        }
        else if (material_id2 == id)
        {
            return material_id1;
        }
        else
        {
            return -1;
        }
    }
}
