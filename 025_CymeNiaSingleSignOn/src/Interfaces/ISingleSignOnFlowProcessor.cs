/*
 * Contract for turning navigated URIs into completion or cancellation events of a sign-on flow.
 */
using System;
using CymeNia.SingleSignOn.Implementations;

namespace CymeNia.SingleSignOn.Interfaces
{
  public interface ISingleSignOnFlowProcessor
  {
    event EventHandler<SingleSignOnFlowFinishedEventArgs> FlowCompleted;
    event EventHandler FlowCanceled;

    bool HandleNavigating(Uri uri);
  }
}
