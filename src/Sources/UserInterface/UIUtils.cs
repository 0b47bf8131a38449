using UnityEngine;
using UnityEngine.UI;

public static class UIUtils
{
    // Cost children of a button, one per resource of the Costs sheet, each shown only when that amount is > 0.
    // Each holds a Text child named <name>Value with the amount, e.g. Button/FoodCost/FoodCostValue.
    private const string FOOD_COST = "FoodCost";
    private const string WOOD_COST = "WoodCost";
    private const string GOLD_COST = "GoldCost";
    private const string VALUE_SUFFIX = "Value";

    public static void ShowCosts(GameObject buttonGO, string costId)
    {
        if (buttonGO == null)
        {
            return;
        }

        // no cost (e.g. an empty HireCostId): every cost child is hidden
        CostVO cost = null;
        if (!string.IsNullOrEmpty(costId) && BaseVO.HasVO<CostVO>(costId))
        {
            cost = BaseVO.GetVO<CostVO>(costId);
        }

        ShowCost(buttonGO, FOOD_COST, cost != null ? cost.Food : 0);
        ShowCost(buttonGO, WOOD_COST, cost != null ? cost.Wood : 0);
        ShowCost(buttonGO, GOLD_COST, cost != null ? cost.Gold : 0);
    }

    private static void ShowCost(GameObject buttonGO, string costName, int amount)
    {
        GameObject costGO = Utils.FindGameObject(buttonGO, costName);
        if (costGO == null)
        {
            return;
        }

        costGO.SetActive(amount > 0);

        GameObject valueGO = Utils.FindGameObject(costGO, costName + VALUE_SUFFIX);
        Text valueText = valueGO != null ? valueGO.GetComponent<Text>() : null;
        if (valueText != null)
        {
            valueText.text = string.Format("{0}", amount);
        }
    }
}
