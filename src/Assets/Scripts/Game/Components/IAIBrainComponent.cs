/*
 * Brain contract: hand out its components and receive the action found.
 */
using System.Collections.Generic;

public interface IAIBrainComponent
{
    List<GameComponentBase> GetComponents();
    void OnActionFound(AIActionBase action);
}
