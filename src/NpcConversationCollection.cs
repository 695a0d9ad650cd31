/*
 * Holds conversation assets in an inspector-reorderable list.
 */
using UnityEngine;
using NaughtyAttributes;

public class NpcConversationCollection : ScriptableObject
{
    [ReorderableList]
    public NpcConversation[] Conversations;
}
