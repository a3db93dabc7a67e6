using System.Collections.Generic;

namespace RenviTro.Models
{
    /// <summary>
    /// A worked period together with the meals that fall inside it.
    /// </summary>
    public class MealActivity : Activity
    {
        public List<MealOptionItem> Meals { get; set; } = new List<MealOptionItem>();

        public MealActivity(Activity activity) : base(activity)
        {
        }
    }
}
