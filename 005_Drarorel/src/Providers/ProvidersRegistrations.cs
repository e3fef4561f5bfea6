/*
 * A list of provider implementation settings that can tell whether any entry already serves a
 * given type, either by its own type or by an alias.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Providers
{
	internal class ProvidersRegistrations : Collection<ProvidersSetup.ProviderImplementationSettings>
	{
		internal ProvidersRegistrations() : base()
		{
		}

		private ProvidersRegistrations(int capacity) : base(capacity)
		{
		}

		private ProvidersRegistrations(IEnumerable<ProvidersSetup.ProviderImplementationSettings> c) : base(c)
		{
		}

		public bool ContainsProviderType(Type defaultForType)
		{
			if (defaultForType == null)
				return false;

			for (int c = 0; c < Count; c++)
			{
				if (this[c].providerType == defaultForType)
					return true;
				// An entry also matches through its alias list, which is how a default provider
				// registered for a type blocks a second default for that type.
				if (CollectionUtil.IsNotNullOrEmpty(this[c].aliasTypes))
				{
					for (int i = 0; i < this[c].aliasTypes.Count; i++)
						if (this[c].aliasTypes[i] == defaultForType)
							return true;
				}
			}

			return false;
		}
	}
}
