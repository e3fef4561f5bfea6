using System;

using Drarorel.Multiplayer.Users;

using UnityEngine;

namespace Assets.Scripts.Pool.View.Avatar
{
    /// <summary>
    /// Поставляет различные компоненты автара: информация о лицах, одежде, трансформ.
    /// </summary>
    internal interface IAvatarComponentsProvider
    {
        GameObject GetAvatarBase();

        GameObject ShapeByType(PoolAvatar.ShapeTypes type);

        Material MaterialByType(PoolAvatar.MaterialTypes type);

        /// <summary>
        /// Per-model check of whether synchronous loading is available. LoadComponents is the
        /// callback-based way to load.
        /// </summary>
        bool IsSyncLoadAvailable(PoolAvatar model);

        /// <summary>
        /// Загружает "полную комплектцию" для аватара, которая полностью готова к установке.
        /// Помимо нее "дотягивает" все дополнительные ссылки, которые могут понадобиться автару.
        /// Экипировать ее авар может прямо сейчас.
        /// </summary>
        void LoadComponents(AsyncCallback callback, PoolAvatar model);
    }
}
