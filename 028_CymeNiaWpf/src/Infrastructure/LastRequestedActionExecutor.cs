/*
 * Runs asynchronous actions one at a time. A request made while another action runs is parked,
 * replacing any action already parked, and runs once the current one ends. A request for the
 * action already running is dropped.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.Wpf.Infrastructure
{
    public class LastRequestedActionExecutor
    {
        private Func<Task> _currentAction;
        private Func<Task> _nextAction;

        public async Task DoAsync(Func<Task> action)
        {
            if (_currentAction == action)
            {
                return;
            }

            if (_currentAction != null)
            {
                // The caller's task completes here at once, and only the most recently parked
                // action runs later.
                _nextAction = action;
                return;
            }

            _currentAction = action;
            try
            {
                await action();
            }
            finally
            {
                _currentAction = null;
            }
            var nextAction = _nextAction;
            _nextAction = null;
            if (nextAction != null)
            {
                await DoAsync(nextAction);
            }
        }
    }
}
