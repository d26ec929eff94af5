using System;
using GARLAVEX.RetailFramework.BusinessTypes;

namespace GARLAVEX.RetailFramework.Entities
{
	public class ProductAlias : Entity
	{
        // protected fields for ProductAlias
        private BusinessId productId;
        private BusinessString alias;
        private static IProductAliasQuery query = null;

        /// <summary>
        ///        Return an instance of IProductAliasQuery
        /// </summary>
        public IProductAliasQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = this.EntityMapper as IProductAliasQuery;
                }
                if (query == null)
                {
                    string message = string.Format("Product Alias type is not supported by the installed Application Connector");
                    throw new Exception(message);
                }
                return query;
            }
        }

        /// <summary>
        ///        Retrieves or sets the Product Id.              
        /// </summary>
        public BusinessId ProductId
        {
            get { return productId; }
            set { productId = value; }
        }

        /// <summary>
        ///        Retrieves or sets the Alias.              
        /// </summary>
        public BusinessString Alias 
        {
            get { return alias; }
            set { alias = value; }
        }
	}
}
