/*
 * Keeps the current route and an index into its steps, and hands out pages by moving the index and
 * skipping steps whose condition fails for the session; error pages are looked up by tag and leave
 * the index alone. An index of -1 means before the first step, which SwitchRoute and
 * RestartCurrentRoute both restore.
 */
using System;
using System.Linq;

namespace DalreTix.Ui.Views.Wizard
{
    public class WizardRouter
    {
        public void SwitchRoute(WizardRoute route)
        {
            currentStepIndex = -1;
            currentRoute = route;
        }

        private WizardRoute currentRoute = Routes.Common;
        private int currentStepIndex = -1;

        public WizardPage ErrorPage(PageTags tag)
        {
            return Routes.ErrorPages.FirstOrDefault(p => p.Tag == tag);
        }

        public WizardPage NextPage(Models.SessionState state)
        {
            // Example: from index 1, with step 2 not applicable and step 3 applicable, this
            // returns step 3 and leaves the index at 3; running past the end returns null.
            currentStepIndex++;
            while (currentStepIndex < currentRoute.Steps.Count)
            {
                var step = currentRoute.Steps[currentStepIndex];
                if (step.IsApplicable(state))
                    return step;
                currentStepIndex++;
            }

            return null;
        }

        public WizardPage PreviousPage(Models.SessionState state)
        {
            currentStepIndex--;
            while (currentStepIndex >= 0)
            {
                var step = currentRoute.Steps[currentStepIndex];
                if (step.IsApplicable(state))
                    return step;
                currentStepIndex--;
            }

            return null;
        }

        public void RestartCurrentRoute()
        {
            currentStepIndex = -1;
        }
    }
}
