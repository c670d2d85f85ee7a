using Xunit;

public class AITests
{
}
