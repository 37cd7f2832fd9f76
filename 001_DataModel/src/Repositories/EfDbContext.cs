/*
 * Maps the kiosk's entities onto one SQLite file through Entity Framework 6. EfDbContext builds
 * its own SQLiteConnection from the string and passes true, so the context owns that connection
 * and disposes it. SQLiteDbConfiguration, attached by the attribute, registers the provider before
 * any context is built and sets no initializer, so EF never creates or alters tables.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace DataModel.Repositories
{
    /// <summary>
    /// The Entity Framework context over one SQLite file. The provider cannot create a database,
    /// so the tables come from the schema the program ships, and no initializer runs.
    /// </summary>
    [DbConfigurationType(typeof(SQLiteDbConfiguration))]
    public class EfDbContext : DbContext
    {
        public EfDbContext(string connectionString)
            : base(new SQLiteConnection(connectionString), true)
        {
        }

        public DbSet<Advertisement> Advertisements { get; set; }
        public DbSet<Balance> Balances { get; set; }
        public DbSet<Bill> Bills { get; set; }
        public DbSet<DataFile> DataFiles { get; set; }
        public DbSet<Language> Languages { get; set; }
        public DbSet<Message> Messages { get; set; }
        public DbSet<Middleware> Middlewares { get; set; }
        public DbSet<PlanogramSlot> PlanogramSlots { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductImage> ProductImages { get; set; }
        public DbSet<Promotion> Promotions { get; set; }
        public DbSet<PromotionProduct> PromotionProducts { get; set; }
        public DbSet<Reload> Reloads { get; set; }
        public DbSet<Sale> Sales { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Stats> Stats { get; set; }
        public DbSet<Token> Tokens { get; set; }
        public DbSet<Transaction> Transactions { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Setting and Balance have no Id property, so their keys, Name and Hash, must be named
            // here or EF cannot map them.
            modelBuilder.Entity<Setting>().HasKey(x => x.Name);
            modelBuilder.Entity<Balance>().HasKey(x => x.Hash);
            // Without this, EF treats an int Id as an identity column, leaves it out of the INSERT
            // and takes the row id SQLite assigns.
            modelBuilder.Entity<Advertisement>().Property(x => x.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // The string DataFileGuid is the foreign key to DataFile.Id. It is optional, so an
            // advertisement can exist without a file, and WithMany has no collection on DataFile.
            modelBuilder.Entity<Advertisement>().HasOptional(x => x.DataFile).WithMany().HasForeignKey(x => x.DataFileGuid);
        }
    }

    /// <summary>
    /// Registers the System.Data.SQLite factories and provider services for EF6.
    /// </summary>
    public class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The services come from the EF6 factory but are registered under
            // "System.Data.SQLite", the same name as the ADO.NET factory registered above.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDatabaseInitializer<EfDbContext>(null);
        }
    }
}
