// The board's cell (EE): its index on the board, its render order, the tokens standing on it and their places when several share it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EE
{
    public class ExperienceEngineCell : MonoBehaviour
    {
        private const float MultiTokenScale = 0.7f;
        private const float MultiTokenSpacing = 0.25f;

        [SerializeField]
        private int index;

        [SerializeField]
        private Transform defaultTransform;

        private int renderOrderOffset;
        private Collider2D collisionTarget;
        private Color walkedOnColor = new Color(1, 1, 1);

        private int interactivePlayer = -1;
        private int interactiveToken = -1;
        private bool isInteractiveMultiToken;

        // tokens on this cell, in the order they arrived: (player, token id)
        private List<KeyValuePair<int, int>> tokens = new List<KeyValuePair<int, int>>();
        private Dictionary<string, Transform> multiTokenTransforms = new Dictionary<string, Transform>();

        public int GetIndex()
        {
            return index;
        }

        public void SetIndex(int newIndex)
        {
            index = newIndex;
        }

        public Transform GetDefaultTransform()
        {
            return defaultTransform != null ? defaultTransform : transform;
        }

        public void SetZPosition(int z)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, position.y, z);
        }

        public void SetRenderOrderOffset(int offset)
        {
            renderOrderOffset = offset;
        }

        public int GetRenderOrderOffset()
        {
            return renderOrderOffset;
        }

        public void SetCollisionTarget(Collider2D target)
        {
            collisionTarget = target;
        }

        public void SetWalkedOnColor(Color color)
        {
            walkedOnColor = color;
        }

        public void SetInteractiveCell(int player, int token, bool isMultiToken)
        {
            interactivePlayer = player;
            interactiveToken = token;
            isInteractiveMultiToken = isMultiToken;
        }

        public void ResetInteractiveCell()
        {
            interactivePlayer = -1;
            interactiveToken = -1;
            isInteractiveMultiToken = false;
        }

        public bool WasLastInteractiveToken(int player, int token)
        {
            return interactivePlayer == player && interactiveToken == token;
        }

        public void AddToken(int player, int tokenId)
        {
            tokens.Add(new KeyValuePair<int, int>(player, tokenId));
        }

        public void RemoveToken(int player, int tokenId)
        {
            tokens.Remove(new KeyValuePair<int, int>(player, tokenId));
        }

        public void ResetMultiToken()
        {
            tokens.Clear();
        }

        public bool HasMultipleTokesOfSamePlayer(int player)
        {
            return tokens.Count(t => t.Key == player) > 1;
        }

        public int[] GetTokenIdsOfSamePlayer(int player)
        {
            return tokens.Where(t => t.Key == player).Select(t => t.Value).ToArray();
        }

        /// <summary>
        /// Place of the nth player standing on the cell (in order of arrival), for the sorting order of its tokens
        /// </summary>
        public int GetMultiTokenRenderOrderPerPlayer(int player)
        {
            List<int> players = tokens.Select(t => t.Key).Distinct().ToList();
            int place = players.IndexOf(player);
            return place < 0 ? 0 : place;
        }

        /// <summary>
        /// Where a token stands when it shares the cell: the tokens are spread around the cell's centre and made smaller
        /// </summary>
        public Transform GetMultiTokenTransform(int player, int tokenId)
        {
            string key = player + "_" + tokenId;
            Transform slot;
            if (!multiTokenTransforms.TryGetValue(key, out slot) || slot == null)
            {
                slot = new GameObject("MultiToken_" + key).transform;
                slot.SetParent(transform, false);
                multiTokenTransforms[key] = slot;
            }

            int place = tokens.IndexOf(new KeyValuePair<int, int>(player, tokenId));
            int count = Mathf.Max(tokens.Count, 1);
            float offset = (place < 0 ? 0 : place) - (count - 1) * 0.5f;
            slot.localPosition = new Vector3(offset * MultiTokenSpacing, 0, 0);
            slot.localRotation = Quaternion.identity;
            slot.localScale = new Vector3(MultiTokenScale, MultiTokenScale, MultiTokenScale);
            return slot;
        }
    }
}
